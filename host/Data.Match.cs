using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Tasks;
using I2.Loc;

namespace Host
{
    public static partial class Data
    {
        public static TaskInfo[] Tasks()
        {
            return Enumerable.Range(1, 6).Select(i => Asset<TaskInfo>("Task" + i, task =>
            {
                task.pickupDescription = new LocalizedString { mTerm = "Tasks/Pickup" + i };
                task.activateDescription = new LocalizedString { mTerm = "Tasks/Activate" + i };
            })).ToArray();
        }
    }
}
