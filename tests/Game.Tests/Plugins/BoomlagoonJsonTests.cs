using Boomlagoon.JSON;
using Xunit;

namespace Game.Tests.Plugins
{
    public class BoomlagoonJsonTests
    {
        [Fact]
        public void AnObjectWrittenByToStringParsesBackEqual()
        {
            var inner = new JSONObject();
            inner.Add("level", 12);
            inner.Add("ratio", 0.125);
            inner.Add("big", 1e21);
            var list = new JSONArray();
            list.Add("a \"quoted\"\\ line\n\tend \u0001 é");
            list.Add(true);
            list.Add(new JSONValue(JSONValueType.Null));
            list.Add(inner);
            var root = new JSONObject();
            root.Add("name", "bird");
            root.Add("items", list);
            root.Add("inner", inner);
            root.Add("negative", -3.5);

            string text = root.ToString();
            JSONObject parsed = JSONObject.Parse(text);

            Assert.NotNull(parsed);
            Assert.Equal(text, parsed.ToString());
            Assert.Equal("bird", parsed.GetString("name"));
            Assert.Equal(-3.5, parsed.GetNumber("negative"));
            Assert.Equal(12, (int)parsed.GetObject("inner").GetNumber("level"));
            Assert.Equal(1e21, parsed.GetObject("inner").GetNumber("big"));
            JSONArray items = parsed.GetArray("items");
            Assert.Equal(4, items.Length);
            Assert.Equal("a \"quoted\"\\ line\n\tend \u0001 é", items[0].Str);
            Assert.True(items[1].Boolean);
            Assert.Equal(JSONValueType.Null, items[2].Type);
            Assert.Equal(0.125, items[3].Obj.GetNumber("ratio"));
        }

        [Fact]
        public void BadTextParsesToNull()
        {
            Assert.Null(JSONObject.Parse("{\"a\":1"));
            Assert.Null(JSONObject.Parse("[1,2]"));
            Assert.Null(JSONObject.Parse(""));
            Assert.Null(JSONArray.Parse("{\"a\":1}"));
            Assert.Equal(2, JSONArray.Parse(" [1, {\"b\": []}] ").Length);
        }
    }
}
