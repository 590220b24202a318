using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Engine
{
    [Collection("Engine")]
    public class Physics2DTests
    {
        public class TriggerProbe : MonoBehaviour
        {
            public static readonly List<string> Calls = new List<string>();

            void OnTriggerEnter2D(Collider2D other) { Calls.Add("enter " + other.name); }
            void OnTriggerExit2D(Collider2D other) { Calls.Add("exit " + other.name); }
        }

        [Fact]
        public void RaycastHitsACircleWhereGeometrySaysAndMissesBesideIt()
        {
            EngineLoop.Reset();
            GameObject target = new GameObject("target");
            target.transform.position = new Vector3(5f, 0f, 0f);
            CircleCollider2D circle = target.AddComponent<CircleCollider2D>();
            circle.radius = 1f;

            RaycastHit2D hit = Physics2D.Raycast(Vector2.zero, Vector2.right, 10f, Physics2D.AllLayers);
            Assert.Same(circle, hit.collider);
            Assert.Equal(4f, hit.distance, 3);
            Assert.Equal(4f, hit.point.x, 3);
            Assert.Equal(-1f, hit.normal.x, 3);

            Assert.Null(Physics2D.Raycast(new Vector2(0f, 1.5f), Vector2.right, 10f, Physics2D.AllLayers).collider);
            Assert.Null(Physics2D.Raycast(Vector2.zero, Vector2.right, 3.9f, Physics2D.AllLayers).collider);
            Assert.Null(Physics2D.Raycast(Vector2.zero, Vector2.left, 10f, Physics2D.AllLayers).collider);
            Assert.Null(Physics2D.Raycast(Vector2.zero, Vector2.right, 10f, 1 << 8).collider);
        }

        [Fact]
        public void AMovingBodyEntersAndLeavesATrigger()
        {
            EngineLoop.Reset();
            TriggerProbe.Calls.Clear();
            GameObject wall = new GameObject("wall");
            wall.transform.position = new Vector3(2f, 0f, 0f);
            BoxCollider2D box = wall.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            wall.AddComponent<TriggerProbe>();

            GameObject ball = new GameObject("ball");
            ball.AddComponent<CircleCollider2D>().radius = 0.25f;
            Rigidbody2D body = ball.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.velocity = new Vector2(5f, 0f);

            for (int i = 0; i < 60; i++)
                EngineLoop.Step(0.02f);

            Assert.Equal(new[] { "enter ball", "exit ball" }, TriggerProbe.Calls);
            Assert.True(ball.transform.position.x > 5f);
        }
    }
}
