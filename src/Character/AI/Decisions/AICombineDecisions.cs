/*
 * ANDs several AI decisions, where each entry can require its inner decision to be either true or
 * false.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AICombineDecisions : AIDecision
    {
        [SerializeField] private CombineDecision[] decisions;

        public override bool Decide()
        {
            // All returns true for an empty array and stops at the first entry that fails.
            return decisions.All(x => x.Decide());
        }
    }
    
    [Serializable]
    public class CombineDecision
    {
        [SerializeField] private AIDecision decision;
        [SerializeField] private bool expectedValue;

        public bool Decide()
        {
            return decision.Decide() == expectedValue;
        }
    }
}
