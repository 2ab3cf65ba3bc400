using System;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Async
{
    public static class TaskExtension
    {
        private static readonly Logger logger = Logger.Create(typeof(TaskExtension));

        /// <summary>
        /// Lets the task run on without awaiting it; a failure is logged instead of being lost.
        /// </summary>
        public static async void DontWait(this Task task)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException e)
            {
                logger.Log("DontWait", e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
