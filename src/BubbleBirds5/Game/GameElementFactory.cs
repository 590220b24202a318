/*
 * Creates board elements and bullets. Simple birds come from the object pool. Every other type is
 * instantiated from the prefab list of the first serialized entry whose type list contains it,
 * picked by subType index. CreateBullet maps bullet types to elements and colours simple birds. It
 * then disables the collider and components, sets the layer, and parents the element at the origin
 * of the given transform with unit scale.
 */
using System.Collections.Generic;
using BubbleBirds5.Game;
using BubbleBirds5.Settings;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class GameElementFactory : Singleton<GameElementFactory>
    {
        [SerializeField] private List<GameElementData> _gameElements = new List<GameElementData>();

        public GameElementBase CreateElement(ElementType type, int subType = 0)
        {
            GameElementBase bird = null;
            // BirdSimple bypasses the prefab table and ignores subType.
            if (type == ElementType.BirdSimple)
            {
                bird = GameObjectPool.Instance.GetFromPool();
                return bird;
            }

            // Find returns the first matching entry, so a type listed in two entries uses the
            // earlier one.
            GameElementData elementData = _gameElements.Find(x => x.IsContain(type));
            GameObject elementPrefab = elementData.GetElement(subType);

            if (elementPrefab != null)
            {
                var elementGo = Instantiate(elementPrefab);
                bird = elementGo.GetComponent<GameElementBase>();
            }
            else
            {
                // An out-of-range subType gives null from GetElement; it is logged and null is
                // returned.
                Debug.LogErrorFormat("Error create element {0} subType {1} !!!", type, subType);
            }

            return bird;
        }

        public GameElementAnimated CreateBullet(BulletType type, Transform parent, int layer)
        {
            GameElementAnimated element = null;
            switch (type)
            {
                case BulletType.Red:
                case BulletType.Orange:
                case BulletType.Yellow:
                case BulletType.Green:
                case BulletType.Blue:
                case BulletType.Pink:
                    // Coloured bullets are pooled simple birds cast to BirdColored, coloured by
                    // converting the bullet type.
                    element = GameElementFactory.Instance.CreateElement(ElementType.BirdSimple) as GameElementAnimated;
                    var colorBird = element as BirdColored;
                    colorBird.SetBirdColor(GameplaySettings.Game.ConvertToColorBird(type));
                    break;
                case BulletType.TypeRainbow:
                    element = CreateElement(ElementType.RainbowPowerup) as GameElementAnimated;
                    break;
                case BulletType.TypeBomb:
                    element = CreateElement(ElementType.BombPowerup) as GameElementAnimated;
                    break;
                case BulletType.TypeFire:
                    element = CreateElement(ElementType.FirePowerup) as GameElementAnimated;
                    break;
            }

            // Unmatched types leave element null, and null is returned without setup.
            if (element != null)
            {
                var collider = element.GetComponent<Collider2D>();
                if (collider != null)
                {
                    collider.enabled = false;
                }

                // With the collider and components off, the attached bullet neither collides nor
                // runs modifiers.
                element.SetActiveAllComponent(false);
                // The layer is passed as the row, with column 1.
                element.SetLayer(layer, 1);

                if (parent != null)
                {
                    element.transform.SetParent(parent);

                    // Resetting the local transform after SetParent places the bullet exactly on
                    // the attach point, unrotated and at scale one.
                    element.transform.localPosition = Vector3.zero;
                    element.transform.localRotation = Quaternion.identity;
                    element.transform.localScale = Vector3.one;
                }
            }

            return element;
        }

        [System.Serializable]
        public class GameElementData
        {
            public List<ElementType> Type = new List<ElementType>();
            public List<GameObject> Prefabs = new List<GameObject>();

            public bool IsContain(ElementType element)
            {
                return Type.Contains(element);
            }

            public GameObject GetElement(int num)
            {
                // Both bounds are checked, so negative or too-large indices give null; with two
                // prefabs, only 0 and 1 are accepted.
                if (Prefabs.Count > num && num >= 0) return Prefabs[num];
                return null;
            }
        }
    }
}
