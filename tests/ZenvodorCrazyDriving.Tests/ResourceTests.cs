using System.Linq;
using System.Reflection;
using Xunit;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The texts the screens show, read through CDRes as the screens read them.</summary>
    public class ResourceTests
    {
        [Fact]
        public void Every_CDRes_name_has_a_text_and_the_formatted_ones_keep_their_placeholders()
        {
            var names = typeof(CDRes).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToList();

            Assert.Equal(232, names.Count);
            Assert.Empty(names.Where(p => string.IsNullOrWhiteSpace((string)p.GetValue(null))).Select(p => p.Name));

            // The callers fill these through CDHelper.FormatString.
            foreach (var s in new[] { CDRes.decalshop_buy, CDRes.decalshop_maxitems, CDRes.upgrades_buy, CDRes.newchall_created,
                CDRes.openchall_accepted, CDRes.single_chall_time, CDRes.race_change_amounts, CDRes.race_change_amounts_restore, CDRes.single_chall_score })
                Assert.Contains("{0}", s);
            foreach (var s in new[] { CDRes.race_change_amounts, CDRes.race_change_amounts_restore, CDRes.single_chall_score })
                Assert.Contains("{1}", s);
        }
    }
}
