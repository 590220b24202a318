/*
 * Debug popup for choosing the first bird color in the nest. It lists every BulletType except
 * Undefined by its general name and shows the type at index 0 as the current value. When an entry
 * is chosen, it finds the enum value with that name and sets it as the first bird color, provided
 * the nest controller exists.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITNestBirdColor : ITPopup
    {
        private string _titleLabelValue;
        
        public ITNestBirdColor(string label)
        {
            _titleLabelValue = label;
        }

        public override bool IsAvaliable => true;

        protected override string TitleLabelValue => _titleLabelValue;

        protected override string ValueLabelValue
        {
            get
            {
                return Singleton<GameNestController>.Instance.GetBulletType(0)
                    .ToString("g");
            }
        }

        private List<string> _initValue = new List<string>();

        protected override List<string> InitValue
        {
            get
            {
                // The list is built once and cached, and later reads return the same instance that
                // was handed to the view.
                if (_initValue.Count > 0)
                {
                    return _initValue;
                }

                _initValue.Clear();
                foreach (BulletType value in System.Enum.GetValues(typeof(BulletType)))
                {
                    if (value != BulletType.Undefined)
                    {
                        _initValue.Add(value.ToString("g"));
                    }
                }

                return _initValue;
            }
        }

        protected override void OnChangeValue(string value)
        {
            if (Singleton<GameNestController>.Exist)
            {
                foreach (BulletType bulletType in System.Enum.GetValues(typeof(BulletType)))
                {
                    // Matches by the same "g" name used to build the list, so each chosen entry
                    // maps back to its enum value.
                    if (bulletType.ToString("g") == value)
                    {
                        Singleton<GameNestController>.Instance.SetFirstBirdColor(bulletType);
                    }
                }
            }
        }
    }
}
