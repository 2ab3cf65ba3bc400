/*
 * Forwards the FieldConnected event of every Field in an array to one handler that receives the
 * connected field. Unsubscribe detaches the stored handler from each field.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class FieldsSubscription : ISubscription
    {
        private readonly Action<Field> fieldConnected;
        
        private readonly Field[] fields;

        public FieldsSubscription(Field[] fields, Action<Field> fieldConnected)
        {
            this.fields = fields;
            this.fieldConnected = fieldConnected;

            foreach (var c in fields)
            {
                c.FieldConnected += this.fieldConnected;
            }
        }

        public void Unsubscribe()
        {
            foreach (var c in fields)
            {
                c.FieldConnected -= fieldConnected;
            }
        }
    }
}
