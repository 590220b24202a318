/*
 * Counts the bonus resources matched during a round and adds them to the profile's collected total
 * when the round is won. Initialize and Dispose add and remove the global match listener, and
 * OnStartRound resets the counter.
 */
using System;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_BonusLocation;

namespace BubbleBirds5.BonusLocation.Logic
{
    public sealed class BonusResourceController: IBonusResourceController, IBonusResourceInfo
    {
        private readonly IBonusLocationProfile _data;
        private readonly Action _onSaveResources;

        public BonusResourceController(IBonusLocationProfile data, Action onSaveResources)
        {
            _data = data;
            _onSaveResources = onSaveResources;
        }

        /// <summary>
        /// Resources received this round
        /// </summary>
        public int ResourcesByCurrentRound { get; private set; }

        /// <summary>
        /// Resources received in last round
        /// </summary>
        public int ResourcesByLastRound { get; private set; }

        public void Initialize()
        {
            GEvents.AddListener<BonusResourceMatchAnimStart>(OnResourceMatched);
        }

        public void Dispose()
        {
            GEvents.RemoveListener<BonusResourceMatchAnimStart>(OnResourceMatched);
        }


        public void OnEndRound(bool isWin)
        {
            // Only a win with at least one item banks anything. For example, 3 matches followed by
            // a win add 3 to NumberCollectItems, set ResourcesByLastRound to 3 and fire the save
            // callback. A loss keeps the count until the next OnStartRound, and a win with zero
            // leaves the previous ResourcesByLastRound in place.
            if (isWin && ResourcesByCurrentRound > 0)
            {
                _data.NumberCollectItems += ResourcesByCurrentRound;
                ResourcesByLastRound = ResourcesByCurrentRound;
                ResourcesByCurrentRound = 0;
                SendChangeResources();
            }
        }

        public void OnStartRound()
        {
            ResourcesByCurrentRound = 0;
        }

        private void OnResourceMatched(BonusResourceMatchAnimStart e)
        {
            // Each BonusResourceMatchAnimStart event counts as one item.
            ResourcesByCurrentRound++;
        }

        private void SendChangeResources()
        {
            if (_onSaveResources != null)
            {
                _onSaveResources();
            }
        }
    }
}
