// Stand-in for the Tencent Cloud SDK (common part): credentials, profiles and the JSON form of a
// model, as UserComponent/Copywriting.xaml.cs uses them.
using System.Text.Json;

namespace TencentCloud.Common
{
    public class Credential
    {
        public string SecretId { get; set; }
        public string SecretKey { get; set; }
    }

    public abstract class AbstractModel
    {
        public static string ToJsonString(AbstractModel model)
        {
            return JsonSerializer.Serialize(model, model.GetType());
        }
    }
}

namespace TencentCloud.Common.Profile
{
    public class HttpProfile
    {
        public string Endpoint { get; set; }
    }

    public class ClientProfile
    {
        public HttpProfile HttpProfile { get; set; }
    }
}
