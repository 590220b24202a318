using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

#pragma warning disable 0649

namespace Game.Tests.Engine
{
    [Collection("Engine")]
    public class SceneLoadTests
    {
        public class Holder : MonoBehaviour
        {
            public static Holder AwakeSeen;

            [SerializeField] Transform _target;
            [SerializeField] string _firstScene;
            [SerializeField] List<int> _values;
            [SerializeField] Holder _other;

            public Transform Target { get { return _target; } }
            public string FirstScene { get { return _firstScene; } }
            public List<int> Values { get { return _values; } }
            public Holder Other { get { return _other; } }

            void Awake()
            {
                if (_target != null && _values != null)
                    AwakeSeen = this;
            }
        }

        [Fact]
        public void LoadFillsSerializedFieldsAndRaisesSceneLoaded()
        {
            EngineLoop.Reset();
            string type = typeof(Holder).FullName;
            SceneManager.RegisterScene("One", 0,
                "[{\"name\":\"A\",\"components\":[{\"type\":\"" + type + "\",\"fields\":{\"_firstScene\":\"Init\",\"_other\":\"@B\"}}]}," +
                " {\"name\":\"B\",\"components\":[{\"type\":\"" + type + "\"}]}, {\"name\":\"Gone\",\"components\":[{\"type\":\"No.Such.Type\"}]}]");
            SceneManager.RegisterScene("Two", 1, "[{\"name\":\"C\"}]");
            List<string> loaded = new List<string>();
            SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

            Holder.AwakeSeen = null;
            SceneManager.LoadScene("One");
            EngineLoop.Step(1f / 30);

            Assert.Equal(new[] { "One" }, loaded);
            Holder a = GameObject.Find("A").GetComponent<Holder>();
            Assert.NotNull(Holder.AwakeSeen);
            Assert.Equal("Init", a.FirstScene);
            Assert.Empty(a.Values);
            Assert.NotNull(a.Target);
            Assert.Same(GameObject.Find("B").GetComponent<Holder>(), a.Other);
            Assert.NotNull(GameObject.Find("Gone"));

            Object.DontDestroyOnLoad(GameObject.Find("B"));
            SceneManager.LoadScene("Two");
            EngineLoop.Step(1f / 30);
            Assert.Equal(new[] { "One", "Two" }, loaded);
            Assert.True(a == null);
            Assert.NotNull(GameObject.Find("B"));
            Assert.Equal("Two", SceneManager.GetActiveScene().name);
        }
    }
}
