namespace Crosstales.BWF.Provider
{
   /// <summary>Interface for all providers.</summary>
   public interface IProvider
   {
      /// <summary>Checks loading and saving is finished</summary>
      bool isReady
      {
         // Settable through the interface, so any holder can change the readiness flag.
         get; set;
      }

      void Load();

      void Save();
   }
}
