/*
 * A view for extra birds. It raises buy, free boost and close clicks, shows cost, moves, bombs and
 * an optional ads button, and can hide.
 */
using System;

namespace BubbleBirds5.View.Game
{
    public interface IExtraBirdsView
    {
        event Action BuyButtonClicked;
        event Action FreeBoostButtonClicked;
        event Action CloseButtonClicked;
        int Number { get; }
        int Cost { get;}
        void Show(int cost, int numberMoves, int numberBombs, bool showAdsBtn);
        void Show();
        void Hide();
    }
}
