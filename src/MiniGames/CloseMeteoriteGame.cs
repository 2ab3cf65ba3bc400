/*
 * Runs a dial-turning mini-game. Each frame the input delta is eased into an angle that turns a
 * transform. Every wrap past 360 or below 0 is passed as a signed turn count to the current
 * SpinInstruction. A completed instruction moves play to the next one and checks it off in the
 * view. A failed one resets all progress to the first instruction. A slider follows overall
 * progress, and after the last instruction a coroutine reports completion, waits for the view
 * animation and closes the game. StartGame has to run first, because Update reads the instructions
 * it builds.
 */
using System.Collections;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseMeteoriteGame : BaseMiniGame
    {
        [SerializeField] private CloseMeteoriteView view;
        [SerializeField] private CloseMeteoriteSound sound;
        [SerializeField] private SpinInput input;
        [SerializeField] private Transform rotation;
        [SerializeField] private Slider doorSlider;
        [SerializeField] private float doorSmooth = 1;
        [SerializeField] private int angleToSound = 10;
        [SerializeField, Range(0, 1)] private float smoothAngle = 0.1f;
        [SerializeField] private CloseMeteoriteDataSet[] dataSets;
        
        private SpinInstruction[] instructions;
        private IMiniGameModel miniGame;
        /// <summary>
        /// Target angle summed from input. commonAngle eases toward it, and TurnAround shifts both
        /// by 360 together, so the remaining gap between them survives a wrap.
        /// </summary>
        private float delta;
        private float commonAngle;
        private float lastSoundAngle;
        /// <summary>
        /// Signed count of full wraps within the current instruction, handed to SetSpins.
        /// </summary>
        private int counter;
        private int currentInstruction;
        /// <summary>
        /// Wraps since start or since the last failure; it places the slider.
        /// </summary>
        private int currentCycle;
        private int cycleCount;
        private bool updating;
        private bool completed;
        /// <summary>
        /// False until the first wrap after Clear, so that wrap plays no click or fail sound.
        /// </summary>
        private bool firstTimeSpined;
        
        /// <summary>
        /// Slider share of one required turn: 1 divided by the sum of TargetSpins. For example, 3 +
        /// 2 turns gives 0.2.
        /// </summary>
        private float cycleDelta;
        private float sliderTargetValue;

        private void Update()
        {
            if (updating && completed == false)
            {
                UpdateRotation(input.Delta);
            
                // Moving lastSoundAngle along with the wrap keeps the 360-degree jump from
                // counting as travel for the rotation click.
                if (commonAngle >= 360)
                {
                    TurnAround(increaseCounter: 1, increaseAngle: -360);
                    lastSoundAngle = commonAngle;
                }
                else if (commonAngle < 0)
                {
                    TurnAround(increaseCounter: -1, increaseAngle: 360);
                    lastSoundAngle = commonAngle;
                }

                if (Mathf.Abs(commonAngle - lastSoundAngle) > angleToSound)
                {
                    lastSoundAngle = commonAngle;
                    sound.PlayRotationClick();
                }
            }
            
            // Runs even while input is frozen, so after completion or Reset the slider keeps
            // easing toward its last target.
            UpdateDoor();
        }
        
        /// <summary>
        /// Stopping coroutines means a Reset during the completion animation skips CloseGame.
        /// </summary>
        public override void Reset()
        {
            StopAllCoroutines();
            updating = false;
            completed = false;
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            
            StopAllCoroutines();

            // Must come before Clear, which reads the first instruction's direction.
            RefreshInstructions();
            Clear();
            
            input.ToDefault();
            // ToDefault clears the view's instruction-to-view map, so it has to come before
            // SetInstructions refills it.
            view.ToDefault();
            view.SetInstructions(instructions);

            currentCycle = 0;
            cycleCount = 0;
            foreach (SpinInstruction instruction in instructions)
            {
                cycleCount += instruction.TargetSpins;
            }

            cycleDelta = 1f / cycleCount;
        }

        private void RefreshInstructions()
        {
            // Existing SpinInstruction objects are reused and re-initialised by index. The chosen
            // set must therefore have at least as many entries as the array built on the first
            // start.
            SpinInstructionData[] data = dataSets.Random().GetSpinInstructions();
            if (instructions == null)
            {
                instructions = new SpinInstruction[data.Length];
                for (int i = 0; i < instructions.Length; i++)
                {
                    SpinInstruction instruction = new SpinInstruction();
                    instruction.Initialize(data[i]);
                    instructions[i] = instruction;
                }
            }
            else
            {
                for (int i = 0; i < instructions.Length; i++)
                {
                    instructions[i].Initialize(data[i]);
                }
            }
        }

        private void Clear()
        {
            // Starting one step against the required direction means the first correct wrap brings
            // counter to 0, which SetSpins ignores. For Clockwise: -1, then 0 after the first
            // wrap, then 1 after the second, and only that wrap counts. A first wrap the other way
            // gives -2 and fails, with no fail sound.
            counter = instructions[0].SpinDirection == SpinDirection.Clockwise ? -1 : 1;
            commonAngle = 0;
            delta = 0;
            currentInstruction = 0;
            updating = true;
            completed = false;
            firstTimeSpined = false;
            
            doorSlider.value = 0;
            currentCycle = 0;
        }

        private void UpdateDoor()
        {
            // Once the last instruction completes, currentInstruction is past the end and the
            // previous target is kept.
            if (currentInstruction < instructions.Length)
            {
                SpinDirection currentDirection = instructions[currentInstruction].SpinDirection;
                // Example: cycleDelta 0.2, currentCycle 2, commonAngle 180, Clockwise gives 0.4 +
                // 0.1 = 0.5. For CounterClockwise the partial turn is subtracted instead.
                float startCycleValue = cycleDelta * currentCycle;
                float angleCycle = commonAngle / 360 * cycleDelta;
                
                sliderTargetValue = startCycleValue + (currentDirection == SpinDirection.Clockwise ? angleCycle : -angleCycle);
            }
            
            doorSlider.value = Mathf.Lerp(doorSlider.value, sliderTargetValue, Time.deltaTime * doorSmooth);
        }
        
        private void TurnAround(int increaseCounter, int increaseAngle)
        {
            delta += increaseAngle;
            commonAngle += increaseAngle;
            counter += increaseCounter;
            currentCycle++;
            
            SpinInstruction currentSpinInstruction = instructions[currentInstruction];
            currentSpinInstruction.SetSpins(counter);

            if (firstTimeSpined)
                sound.PlayClick();

            // On completion, counter restarts at 0 for the next instruction, and its check mark is
            // shown. After the last instruction, input stops and the completion coroutine starts.
            if (currentSpinInstruction.Status == SpinInstructionStatus.Completed)
            {
                currentInstruction++;
                counter = 0;
                view.ActivateInstruction(currentSpinInstruction);

                if (currentInstruction >= instructions.Length)
                {
                    updating = false;
                    completed = true;
                    sound.PlayComplete();
                    StartCoroutine(Complete());
                }
                else
                {
                    sound.PlayCompleteInstruction();
                }
            }

            // Any wrap in the wrong direction fails. Progress, counter and cycle restart from the
            // first instruction and all check marks clear. Unlike Clear, counter restarts at 0
            // with no offset.
            if (currentSpinInstruction.Status == SpinInstructionStatus.Failed)
            {
                currentInstruction = 0;
                counter = 0;
                currentCycle = 0;
                
                ClearInstructions();
                view.DeactivateAll();

                if (firstTimeSpined)
                    sound.PlayFail();
            }

            firstTimeSpined = true;
        }

        private void ClearInstructions()
        {
            if (instructions != null)
            {
                foreach (var instruction in instructions)
                {
                    instruction.ToDefault();
                }
            }
        }
        
        private void UpdateRotation(float angle)
        {
            delta += angle;
            // The ease factor is Time.deltaTime / smoothAngle. At 0.1 and 60 fps it closes about
            // one sixth of the gap per frame, and a smaller smoothAngle follows input faster.
            commonAngle = Mathf.Lerp(commonAngle, delta, Time.deltaTime / smoothAngle);
            rotation.localRotation = Quaternion.Euler(Vector3.back * commonAngle);
        }
        
        /// <summary>
        /// Completion is reported to the model at once. CloseGame waits until the view's popup
        /// animation has finished.
        /// </summary>
        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
}
