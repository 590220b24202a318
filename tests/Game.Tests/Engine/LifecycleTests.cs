using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Engine
{
    [Collection("Engine")]
    public class LifecycleTests
    {
        public class Probe : MonoBehaviour
        {
            public static readonly List<string> Calls = new List<string>();

            void Awake() { Calls.Add("Awake"); }
            void OnEnable() { Calls.Add("OnEnable"); }
            void Start() { Calls.Add("Start"); StartCoroutine(Outer()); }
            void Update() { Calls.Add("Update " + Time.frameCount); }
            void OnDisable() { Calls.Add("OnDisable"); }
            void OnDestroy() { Calls.Add("OnDestroy"); }

            IEnumerator Outer()
            {
                yield return Inner();
                Calls.Add("after inner " + Time.frameCount);
                yield return new WaitForSeconds(0.25f);
                Calls.Add("after wait " + Time.frameCount);
            }

            IEnumerator Inner()
            {
                yield return null;
                Calls.Add("inner " + Time.frameCount);
            }
        }

        [Fact]
        public void MessagesRunInUnityOrderAndCoroutinesWait()
        {
            EngineLoop.Reset();
            Probe.Calls.Clear();
            GameObject go = new GameObject("probe");
            go.AddComponent<Probe>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, Probe.Calls);

            for (int i = 0; i < 12; i++)
                EngineLoop.Step(0.1f);
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update 1", "Update 2", "inner 2", "after inner 2" }, Probe.Calls.GetRange(0, 7));
            Assert.Contains("after wait 5", Probe.Calls);

            Probe.Calls.Clear();
            go.SetActive(false);
            EngineLoop.Step(0.1f);
            Assert.Equal(new[] { "OnDisable" }, Probe.Calls);

            Object.Destroy(go);
            Assert.True(go != null);
            EngineLoop.Step(0.1f);
            Assert.True(go == null);
            Assert.Equal(new[] { "OnDisable", "OnDestroy" }, Probe.Calls);
        }
    }
}
