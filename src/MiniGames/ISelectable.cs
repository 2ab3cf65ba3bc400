/*
 * Exposes one parameterless event, OnSelected, for selectable mini-game elements.
 */
using System;

namespace ElteVan.Mimicry.MiniGames
{
    public interface ISelectable
    {
        event Action OnSelected;
    }
}
