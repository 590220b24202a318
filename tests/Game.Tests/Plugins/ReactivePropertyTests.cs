using System.Collections.Generic;
using UniRx;
using Xunit;

namespace Game.Tests.Plugins
{
    public class ReactivePropertyTests
    {
        [Fact]
        public void ASubscriptionSeesTheCurrentValueThenEachChange()
        {
            var property = new ReactiveProperty<int>(3);
            var seen = new List<int>();
            var subscriptions = new CompositeDisposable();
            IReadOnlyReactiveProperty<int> readOnly = property;
            readOnly.Subscribe(value => seen.Add(value)).AddTo(subscriptions);

            property.Value = 4;
            property.Value = 4;
            property.Value = 5;
            subscriptions.Dispose();
            property.Value = 6;

            Assert.Equal(new[] { 3, 4, 5 }, seen);
            Assert.Equal(6, readOnly.Value);
        }

        [Fact]
        public void ASubjectPassesOnlyLaterValues()
        {
            var subject = new Subject<string>();
            var seen = new List<string>();
            subject.OnNext("before");
            var subscription = subject.Subscribe(value => seen.Add(value));
            subject.OnNext("after");
            subscription.Dispose();
            subject.OnNext("gone");

            Assert.Equal(new[] { "after" }, seen);
        }
    }
}
