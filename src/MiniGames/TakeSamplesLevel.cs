/*
 * One level of the sample game, made of shelves of draggable boxes and samples placed at sample
 * points. StartLevel activates the object and then initialises it: it chains each shelf's boxes to
 * their neighbours and puts each sample on a different shelf. Sample presses are forwarded as
 * OnSampleClicked, and box movement drives the box sound. Reset deactivates the object first,
 * which runs OnDisable and drops every subscription. Reactivating in StartLevel re-adds the sample
 * subscription before InitLevel adds the box ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using EnumerableExtension = ElteVan.Mimicry.Utility.Extensions.EnumerableExtension;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeSamplesLevel : MonoBehaviour
    {
        [Serializable]
        private struct LevelShelf
        {
            public Transform ShelfTransform;
            public LevelBox[] ShelfBoxex;
            public Transform[] SamplesPoints;
        }
        
        [SerializeField] private float sideIndent;
        [SerializeField] private TakeSamplesSound sound;
        
        [SerializeField] private LevelShelf[] levelShelfs;
        [SerializeField] private LevelSample[] levelSamples;

        [SerializeField] private bool validate = false;

        private Subscriptions subscriptions = new();
        public event Action<LevelSample> OnSampleClicked;

        public int SamplesCount => levelSamples.Length;
        
        public void Reset()
        {
            gameObject.SetActive(false);
                
            foreach (var shelf in levelShelfs)
                foreach (var box in shelf.ShelfBoxex)
                    box.Reset();
            
            foreach (var sample in levelSamples)
                sample.Reset();
        }
        
        private void OnEnable()
        {
            subscriptions.Add(new LevelSamplesSubscription(levelSamples, OnSampleChecked));
        }
        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public void StartLevel()
        {
            // Activation must come before InitLevel so that OnEnable has subscribed to the samples
            // again.
            gameObject.SetActive(true);
            InitLevel();
        }
        public void EndLevel()
        {
            Reset();
        }

        private void OnSampleChecked(LevelSample sample)
        {
            OnSampleClicked?.Invoke(sample);
        }

        private void BoxPositionChanged(Vector2 position)
        {
            // Receives a box's per-step drag delta, whose length drives the movement sound.
            sound.PlayBoxMovement(position.magnitude);
        }
        
        private void InitLevel()
        {
            foreach (var shelf in levelShelfs)
                InitBoxes(shelf.ShelfBoxex);
            
            var newPositions = levelShelfs.ToList();
            foreach (var sample in levelSamples)
            {
                var trans = (Component)sample;
                var chosedShelf = newPositions.Random();
                // Removing the chosen shelf keeps two samples off the same shelf while shelves
                // remain in the list.
                newPositions.Remove(chosedShelf);
                
                trans.transform.SetParent(chosedShelf.SamplesPoints.Random());
                // The sample is parented to a sample point and centred on it.
                trans.transform.localPosition = Vector2.zero;
            }
        }
        private void InitBoxes(LevelBox[] boxes)
        {
            subscriptions.Add(new BoxSubscription(boxes, BoxPositionChanged));
            
            LevelBox prevBox = null;
            for(int i = 0; i < boxes.Length; i ++)
            {
                var currentBox = prevBox;
                var nextBox = i == boxes.Length - 1 ? null : boxes[i + 1];
                
                // Bounds span the box parent's width minus sideIndent on each side; a parent 800
                // wide with sideIndent 20 gives 20 to 780. The first box gets no left neighbour
                // and the last gets no right one.
                boxes[i].Init(sideIndent, (boxes[i].transform.parent as RectTransform).sizeDelta.x - sideIndent, currentBox, nextBox);
                prevBox = boxes[i];
            }
        }
    }
}
