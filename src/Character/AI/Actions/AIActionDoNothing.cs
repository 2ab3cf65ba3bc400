/*
 * Idle action whose PerformAction does nothing, for states where the bot just waits.
 */
namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionDoNothing : AIAction
    {
        public override void PerformAction()
        {
            
        }
    }
}
