/*
 * An energy refill view. It raises close, buy, ask-friends and ads clicks, shows with a currency
 * amount and source, and hides either normally or immediately.
 */
using System;

namespace BubbleBirds5.View.Shop
{
    public interface IRefillEnergyView
    {
        event Action CloseButtonClicked;
        event Action BuyButtonClicked;
        event Action AskFriendsButtonClicked;
        event Action AdsButtonClicked;
        void Show(int currency, string source);
        void Show();
        void Hide();
        void HideImmediately();
    }
}
