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
        public void Every_CDRes_name_has_a_text()
        {
            var names = typeof(CDRes).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToList();

            Assert.Empty(names.Where(p => string.IsNullOrWhiteSpace((string)p.GetValue(null))).Select(p => p.Name));
        }
    }
}
