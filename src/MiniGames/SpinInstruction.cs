/*
 * Tracks progress on one spin instruction from a running signed count of turns. Clockwise progress
 * counts up and CounterClockwise progress counts down until its size reaches TargetSpins.
 */
namespace ElteVan.Mimicry.MiniGames
{
    public class SpinInstruction
    {
        private SpinInstructionData instructionData;
        
        public int CurrentSpins { get; private set; }
        public SpinInstructionStatus Status { get; private set; }
        public int TargetSpins => instructionData.TargetSpins;
        public SpinDirection SpinDirection => instructionData.SpinDirection;

        public void Initialize(SpinInstructionData data)
        {
            instructionData = data;
            ToDefault();
        }

        public void ToDefault()
        {
            CurrentSpins = 0;
            Status = SpinInstructionStatus.Performed;
        }

        public void SetSpins(int spins)
        {
            // A count of 0 with no progress yet is ignored, which absorbs the game's opening
            // offset turn.
            if (spins == 0 && CurrentSpins == 0)
                return;
            
            // Only one step in the required direction advances progress. For example, target 2
            // clockwise: counts 1 then 2 complete it.
            if (SpinDirection == SpinDirection.Clockwise && spins > CurrentSpins)
            {
                CurrentSpins++;
                Status = CurrentSpins == TargetSpins ? SpinInstructionStatus.Completed : SpinInstructionStatus.Performed;
                return;
            }

            if (SpinDirection == SpinDirection.CounterClockwise && spins < CurrentSpins)
            {
                CurrentSpins--;
                Status = CurrentSpins == -TargetSpins ? SpinInstructionStatus.Completed : SpinInstructionStatus.Performed;
                return;
            }

            // Any other change, including a step back, marks the instruction Failed.
            Status = SpinInstructionStatus.Failed;
        }

        public SpinInstructionData GetData() => instructionData;
    }
}
