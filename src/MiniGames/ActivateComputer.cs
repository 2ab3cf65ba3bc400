/*
 * Runs a word-finding mini-game. A board of clickable word cells, each with a cell of random noise
 * symbols on either side, is laid out in rows inside cellParent, and the player must click the
 * word that the view shows, one target at a time. Awake creates every cell once, and each
 * StartGame shuffles the words onto the cells, lays them out, picks one target per attempt and
 * shows the first. Each click reaches Check through the subscription made in OnEnable. A right
 * pick moves on to the next target, a wrong one shows the fail popup and rebuilds the board, and
 * reaching attemptsCount completes and closes the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ElteVan.Mimicry.MiniGames
{
    public class ActivateComputer : BaseMiniGame
    {
        [SerializeField] 
        private ActivateComputerView view;
        
        [SerializeField]
        private Transform cellParent;
        [SerializeField]
        private TextCell textCellObj;
        [SerializeField]
        private TextCell noiseCellObj;

        /// <summary>
        /// Each entry becomes one clickable cell, and the count of entries also sets the number of
        /// noise cells, two per word.
        /// </summary>
        [SerializeField]
        private string[] words;
        [SerializeField]
        private char[] noiseSymbols;
        /// <summary>
        /// The minimum and maximum go to Random.Range(int, int), whose maximum is exclusive, so 2
        /// and 5 give noise strings of 2 to 4 symbols.
        /// </summary>
        [SerializeField]
        private int minNoiseCharCount;
        [SerializeField]
        private int maxNoiseCharCount;
        [SerializeField]
        private float lineSpace;

        /// <summary>
        /// This is both the number of right picks needed to win and the number of equal slices
        /// textCells is split into when targets are chosen.
        /// </summary>
        [SerializeField]
        [Min(1)]
        private int attemptsCount;
        
        [SerializeField]
        private MiniGamePopUp popUp;
        [SerializeField]
        private LocalizedString successLevelString;
        [SerializeField]
        private LocalizedString failedLevelString;
        
        [Header("Sound")]
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip successClip;
        [SerializeField]
        private AudioClip failClip;
        [SerializeField]
        private AudioClip selectWord;
        
        private Subscriptions subscriptions = new();
        
        /// <summary>
        /// This counts the right picks so far and is also the index into rightCells of the word
        /// currently asked for.
        /// </summary>
        private int currentAttempts;

        private TextCell rightCell;
        
        private IMiniGameModel miniGame;
        
        private TextCell[] textCells;
        private TextCell[] noiseCells;
        
        /// <summary>
        /// Holds one target per attempt, in the order they are asked, and is rebuilt on every
        /// CreateGame.
        /// </summary>
        private TextCell[] rightCells;
        
        /// <summary>
        /// Cells are built here because OnEnable, which Unity runs after Awake, passes textCells to
        /// the subscription.
        /// </summary>
        private void Awake()
        {
            CreateCells();
            CreateNoiseCells();
        }
        
        /// <summary>
        /// Only word cells are reset. Noise cells keep their old text until SetCells writes new
        /// text on the next start.
        /// </summary>
        public override void Reset()
        {
            foreach (var cell in textCells)
            {
                cell.Reset();
            }

            rightCell = null;
            rightCells = null;
            currentAttempts = 0;
        }

        private void OnEnable()
        {
            // Check is the callback given to the subscription over textCells, and the subscription
            // is dropped again in OnDisable.
            subscriptions.Add(new TextCellsCheckedSubscription(textCells, Check));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            
            popUp.Hide();
            
            CreateGame();
        }

        public override void StopGame()
        {
            // Stopping the coroutines first keeps a pending EndGame from closing or restarting the
            // game after it has been stopped.
            StopAllCoroutines();
            Reset();
        }
        
        private void RandomRightCells()
        {
            if (textCells.Length == 0)
            {
                return;
            }
            
            rightCells = new TextCell[attemptsCount];

            // Target i is drawn from slice i. For example, 12 words and 3 attempts give a slice
            // width of 4, so targets come from indices 0–3, 4–7 and 8–11. With 10 words and 3
            // attempts the width is 3, and index 9 is never picked.
            var part = (textCells.Length / attemptsCount);
            for (var i = 0; i < attemptsCount; i++)
            {
                var index = Random.Range(part * i, part * i + part);
                rightCells[i] = textCells[index];
            }
        }

        private void CreateGame()
        {
            // The cells must hold their words before a target is chosen, because SetNewRightCell
            // reads the target's CurrentText.
            SetCells();
            
            RandomRightCells();
            
            SetNewRightCell();
            
            view.SetAttemptsCount(currentAttempts, attemptsCount);
        }

        /// <summary>
        /// Walks the cells left to right as noise, word, noise, adding each cell's width to a
        /// running x. Whenever that x reaches the parent's width, the line wraps: y moves down by
        /// lineSpace plus half the cell height, and x restarts at the cell's own width.
        /// </summary>
        private void SetCells()
        {
            var globalX = 0f;
            
            var globalY = 0f;
            
            var rParent = cellParent as RectTransform;
            
            var noiseCellIndex = 0;
            
            // The list is a working copy, so that removing each picked word leaves words untouched
            // and places every entry exactly once.
            var tempList = words.ToList();
            
            foreach (var cell in textCells)
            {
                var rCell = cell.transform as RectTransform;
                
                // The leading noise cells come from the front of noiseCells.
                var noiseCell = noiseCells[noiseCellIndex];

                var rNoiseCell = noiseCell.transform as RectTransform;
                
                noiseCell.SetText(GetRandomNoiseCellText());

                var noiseCellSize = noiseCell.GetSize();
                
                globalX += noiseCellSize.x;
                // For example, with a parent 400 wide, x at 380 and a 50-wide cell, x becomes 430,
                // so the cell wraps to the next line with x set to 50.
                if (globalX >= rParent.sizeDelta.x)
                {
                    globalY += lineSpace + noiseCellSize.y / 2;
                    globalX = noiseCellSize.x;
                }
                
                // globalX marks the cell's right edge, so subtracting half the width gives its
                // center. y is negated so that rows go downward.
                rNoiseCell.anchoredPosition = new Vector2(globalX - noiseCellSize.x / 2, -globalY); 
                
                var text = tempList.Random();
                tempList.Remove(text);

                cell.SetText(text);
                
                var cellSize = cell.GetSize();
                
                globalX += cellSize.x;
                if (globalX >= rParent.sizeDelta.x)
                {
                    globalY += lineSpace + cellSize.y / 2;
                    globalX = cellSize.x;
                }

                rCell.anchoredPosition = new Vector2(globalX - cellSize.x / 2, - globalY);
                
                // The trailing noise cells come from the back of the array. With 4 words and 8
                // noise cells, word 0 uses noise cells 0 and 7 and word 3 uses 3 and 4, so each
                // noise cell is used once.
                var noiseCell1 = noiseCells[noiseCells.Length - 1 - noiseCellIndex];

                var rNoiseCell1 = noiseCell1.transform as RectTransform;

                noiseCell1.SetText(GetRandomNoiseCellText());
                
                var noiseCell1Size = noiseCell1.GetSize();

                globalX += noiseCell1Size.x;
                if (globalX >= rParent.sizeDelta.x)
                {
                    globalY += lineSpace + cellSize.y / 2;
                    globalX = noiseCell1Size.x;
                }

                rNoiseCell1.anchoredPosition = new Vector2(globalX - noiseCell1Size.x / 2, -globalY); 

                noiseCellIndex++;
            }
        }

        private void SetNewRightCell()
        {
            if (textCells.Length == 0)
            {
                return;
            }
            
            // currentAttempts is the index of the next target, and the view shows its word for the
            // player to find.
            rightCell = rightCells[currentAttempts];
            
            view.SetRightText(rightCell.CurrentText);
        }

        /// <summary>
        /// The cell is marked right or wrong at once. A right pick plays the select sound and
        /// advances, and a wrong one plays the fail sound and ends the round.
        /// </summary>
        private void Check(TextCell textCell)
        {
            textCell.SetCheckResult(textCell == rightCell);
            
            audioSource.PlayOneShot(textCell == rightCell ? selectWord : failClip);
            
            if (textCell == rightCell)
            {
                currentAttempts++;
                
                view.SetAttemptsCount(currentAttempts, attemptsCount);
                
                // The last right pick skips SetNewRightCell, since rightCells has no entry at
                // index attemptsCount.
                if (currentAttempts >= attemptsCount)
                {
                    StartCoroutine(EndGame(true));
                    
                    return;
                }
                
                SetNewRightCell();
            }
            else
            {
                // One wrong click is enough to fail the whole round.
                StartCoroutine(EndGame(false));
            }
        }
        
        private void CreateCells()
        {
            textCells = new TextCell[words.Length];
            var index = 0;
            foreach (var word in words)
            {
                var cell = Instantiate(textCellObj, cellParent);
                
                textCells[index] = cell;
                index++;
            }
        }
        
        private void CreateNoiseCells()
        {
            // Two noise cells per word, one before and one after it in the layout.
            noiseCells = new TextCell[words.Length * 2];
            for (var i = 0; i < noiseCells.Length; i++)
            {
                var noiseCell = Instantiate(noiseCellObj, cellParent);
                noiseCells[i] = noiseCell;
            }
        }
        
        private string GetRandomNoiseCellText(bool isRandomCount = true, int symbolsCount = 0)
        {
            var text = "";

            // With isRandomCount false, exactly symbolsCount symbols are drawn. A count of zero or
            // less returns an empty string.
            var count = isRandomCount ? Random.Range(minNoiseCharCount, maxNoiseCharCount) : symbolsCount;
            
            while (text.Length < count)
            {
                text += noiseSymbols.Random();
            }

            return text;
        }

        private IEnumerator ShowResult(bool isSuccess)
        { 
            popUp.ClearProgress();
            // The popup's localized text is chosen before it fades in. The popup stays visible
            // after success and fades out only after failure.
            popUp.SetLocalize(isSuccess ? successLevelString : failedLevelString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(isSuccess);

            if (!isSuccess)
            {
                yield return popUp.FadeOut();
            }
        }
        
        private IEnumerator EndGame(bool isSuccesEnd)
        {
            if (isSuccesEnd)
            {
                audioSource.PlayOneShot(successClip);
                // The model is marked complete before the popup runs, and it is closed only after
                // the popup's animations have finished.
                miniGame.CompleteGame();
                yield return ShowResult(true);
                    
                miniGame.CloseGame();
            }
            else
            {
                yield return ShowResult(false);
                    
                // After failure the whole board is rebuilt, with the words reshuffled, new noise
                // and new targets.
                Reset();
                StartGame(miniGame);
            }

        }
    }
}
