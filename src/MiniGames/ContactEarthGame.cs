/*
 * Runs a side-scrolling dodge game: each frame the swipe input's vertical direction moves the
 * character while the field scrolls, until the track runs out and the game completes. Touching an
 * obstacle pauses play, shows the fail pop-up, rebuilds the field, puts the character back at
 * startPoint and resumes. PauseGame sets the completed flag that gates Update, so both outcomes
 * stop input and scrolling until their coroutine decides what comes next.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class ContactEarthGame : BaseMiniGame
    {
        [SerializeField]
        private ContactEarthView view;

        [SerializeField]
        private ContactEarthSound sound;

        [SerializeField]
        private RunnerCharacter character;

        [SerializeField]
        private RunnerField field;

        [SerializeField]
        private SwipeInput input;

        [SerializeField]
        private Transform startPoint;

        private IMiniGameModel miniGame;

        private bool completed;

        private void OnEnable()
        {
            character.OnTouchedObstacle += TouchObstacle;
        }

        private void OnDisable()
        {
            character.OnTouchedObstacle -= TouchObstacle;
        }

        public override void Reset()
        {
            StopAllCoroutines();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            StopAllCoroutines();
            Restart();
            sound.ToDefault();
            sound.PlayBackground();
            // Cleared last, so Update drives the game only after the field, the character and the
            // sound have been reset.
            completed = false;
        }

        private void Update()
        {
            if(completed == false)
            {
                character.Move(input.Direction.y);

                if (field.CanScroll())
                {
                    field.Scroll();
                }
                else
                {
                    // Pausing first sets completed, so the next frame does not start a second
                    // Complete coroutine.
                    PauseGame();
                    StartCoroutine(Complete());
                }
            }            
        }

        private void PauseGame()
        {
            character.Move(0);
            completed = true;
        }

        private void Restart()
        {
            view.ToDefault();
            field.Initialize();
            character.SetPosition(startPoint.position);
        }

        private void TouchObstacle()
        {
            PauseGame();
            StartCoroutine(Fail());
        }

        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            sound.PlayComplete();
            yield return view.Complete();
            miniGame.CloseGame();
        }

        private IEnumerator Fail()
        {
            sound.PlayFail();
            sound.StopBackground();
            yield return view.Fail();
            // The field is rebuilt while the fail pop-up is still showing, and input resumes only
            // after the pop-up has faded out.
            Restart();
            sound.PlayBackground();
            yield return view.FadeOut();
            completed = false;
        }
    }
}
