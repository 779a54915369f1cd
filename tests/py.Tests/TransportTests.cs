/*
 * Checks two behaviours that depend on settings. Param.requestParam must build an envelope with
 * the given cmd and a base.viptype taken from the stored membership flags. UserInfo must store the
 * "text" setting encrypted with DesUtil and still return it as plain text. The class shares the
 * "settings" collection with ServerJobTests, so the flags written here never change while those
 * tests run.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Utils;
using Xunit;

namespace py.Tests
{
    /// <summary>The envelope Param adds, and the DES-kept draft.</summary>
    [Collection("settings")]
    public class TransportTests
    {
        /// <summary>
        /// With isinsvip "1" the viptype is "1". Otherwise vipStatus "1" gives "0", and with
        /// neither flag set it is "-1".
        /// </summary>
        [Theory]
        [InlineData("1", "1", "1")]
        [InlineData("0", "1", "0")]
        [InlineData("0", "0", "-1")]
        public void ViptypeFollowsSvipBeforeVip(string isinsvip, string vipStatus, string viptype)
        {
            UserInfo.UpdateSettingString("isinsvip", isinsvip);
            UserInfo.UpdateSettingString("vipStatus", vipStatus);
            JObject envelope = Param.requestParam("GetBills", new JObject(), "0");
            Assert.Equal(viptype, envelope["base"]["viptype"].ToString());
            Assert.Equal("GetBills", envelope["cmd"].ToString());
        }

        [Fact]
        public void DraftTextIsKeptEncryptedAndReadBackEqual()
        {
            // The draft includes pinyin and pause markup, so the round trip has to keep brackets,
            // '=' and '#' unchanged.
            string draft = "第一段[行=hang2]，停顿<#0.5#>";
            UserInfo.UpdateSettingString("text", draft);
            Assert.Equal(draft, UserInfo.GetSettingString("text"));
            // The raw stored value in the app configuration must differ from the plain draft and
            // decrypt back to it.
            string stored = System.Configuration.ConfigurationManager.AppSettings["text"];
            Assert.NotEqual(draft, stored);
            Assert.Equal(draft, DesUtil.Decrypt(stored, "CHANGEME"));
        }
    }
}
