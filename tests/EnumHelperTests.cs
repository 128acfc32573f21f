/*
 * The items that fill the window's combo boxes, one per enum value with its description.
 */
using System.Linq;
using Xunit;

namespace ServerSettingsTool.Tests
{
    public class EnumHelperTests
    {
        [Fact]
        public void GetEnumItemCollection_GivesEachValueWithItsDescriptionInOrder()
        {
            var items = EnumHelper.GetEnumItemCollection<EnumTranslationEngine>();

            Assert.Equal(new[] { "不开启", "百度", "有道" }, items.Select(i => i.Description));
            Assert.Equal(new[] { EnumTranslationEngine.No, EnumTranslationEngine.Baidu, EnumTranslationEngine.Youdao }, items.Select(i => i.EnumValue).ToArray());
        }
    }
}
