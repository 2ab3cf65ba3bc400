/*
 * Exposes one parameterless event, OnClicked, for clickable mini-game elements.
 */
using System;

namespace ElteVan.Mimicry.MiniGames
{
    public interface IClickable
    {
        event Action OnClicked;
    }
}
