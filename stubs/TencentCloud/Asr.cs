// Stand-in for the Tencent Cloud speech-recognition (ASR) client. No recognition service is
// reachable here: a created task gets a new id, and describing any task reports it finished
// (Status 2) with one timestamped line saying that no recognition ran.
using System.Threading;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using TencentCloud.Asr.V20190614.Models;

namespace TencentCloud.Asr.V20190614
{
    public class AsrClient
    {
        static long lastTaskId;

        /// <summary>
        /// The credential, region and profile are ignored, and nothing is sent. The SDK's client
        /// keeps them to sign and send its calls to the service.
        /// </summary>
        public AsrClient(Credential credential, string region, ClientProfile profile)
        {
        }

        public CreateRecTaskResponse CreateRecTaskSync(CreateRecTaskRequest req)
        {
            return new CreateRecTaskResponse { Data = new RecTask { TaskId = (ulong)Interlocked.Increment(ref lastTaskId) } };
        }

        public DescribeTaskStatusResponse DescribeTaskStatusSync(DescribeTaskStatusRequest req)
        {
            return new DescribeTaskStatusResponse
            {
                Data = new TaskStatus { Status = 2, Result = "[0:0.000,0:0.000]  未进行语音识别：本机没有语音识别服务。\n" }
            };
        }
    }
}

namespace TencentCloud.Asr.V20190614.Models
{
    public class CreateRecTaskRequest : AbstractModel
    {
        public string EngineModelType { get; set; }
        public ulong? ChannelNum { get; set; }
        public long? SpeakerDiarization { get; set; }
        public long? SpeakerNumber { get; set; }
        public ulong? ResTextFormat { get; set; }
        public ulong? SourceType { get; set; }
        public string Url { get; set; }
    }

    public class CreateRecTaskResponse : AbstractModel
    {
        public RecTask Data { get; set; }
    }

    public class RecTask
    {
        public ulong? TaskId { get; set; }
    }

    public class DescribeTaskStatusRequest : AbstractModel
    {
        public ulong? TaskId { get; set; }
    }

    public class DescribeTaskStatusResponse : AbstractModel
    {
        public TaskStatus Data { get; set; }
    }

    public class TaskStatus
    {
        public long? Status { get; set; }
        public string Result { get; set; }
    }
}
