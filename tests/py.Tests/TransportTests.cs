using Newtonsoft.Json.Linq;
using py.Api;
using py.Utils;
using Xunit;

namespace py.Tests
{
    /// <summary>The keys Request.cs builds for its DATA and MAIN transports, and the envelope Param adds.</summary>
    [Collection("settings")]
    public class TransportTests
    {
        const string MachineId = "0123456789abcdefghijklmnopqrstuv";

        [Fact]
        public void DataTransportKeyIsTheCommandNumberAndFourMachineIdCharacters()
        {
            string key = "1076" + MachineId[3] + MachineId[7] + MachineId[11] + MachineId[15];
            Assert.Equal("107637bf", key);
            string cipher = DesUtil.Encrypt("{\"cmd\":\"GrayControlV2\"}", key);
            Assert.Equal("{\"cmd\":\"GrayControlV2\"}", DesUtil.Decrypt(cipher, key));
            Assert.Equal("error", DesUtil.Decrypt(cipher, "1076" + "0000"));
        }

        [Fact]
        public void MainTransportKeyTakesEveryFourthMachineIdCharacter()
        {
            string every4th = "";
            for (int i = 0; i < MachineId.Length; i += 4)
            {
                every4th += MachineId[i];
            }
            Assert.Equal("048cgkos", every4th);
            string key = "winp" + "1014" + every4th;
            string cipher = AesUtil.Encrypt("{\"text\":\"你好\"}", key, "");
            Assert.Equal("{\"text\":\"你好\"}", AesUtil.Decrypt(cipher, key, ""));
            Assert.Equal("", AesUtil.Decrypt(cipher, "winp1014" + "00000000", ""));
        }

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
            string draft = "第一段[行=hang2]，停顿<#0.5#>";
            UserInfo.UpdateSettingString("text", draft);
            Assert.Equal(draft, UserInfo.GetSettingString("text"));
            string stored = System.Configuration.ConfigurationManager.AppSettings["text"];
            Assert.NotEqual(draft, stored);
            Assert.Equal(draft, DesUtil.Decrypt(stored, "CHANGEME"));
        }
    }
}
