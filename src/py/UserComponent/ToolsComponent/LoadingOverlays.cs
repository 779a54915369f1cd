/*
 * The overlays MainWindow shows around login, synthesis, MP4 export, upload and saving: each is
 * the Loading view with a line that says what is in progress.
 */
namespace py.UserComponent.ToolsComponent
{
    public class LoadingLogin : Loading
    {
        public LoadingLogin()
        {
            loadingText("正在登录...");
        }
    }

    public class LoadingSynth : Loading
    {
        public LoadingSynth()
        {
            loadingText("正在合成...");
        }
    }

    public class LoadingMP4 : Loading
    {
        public LoadingMP4()
        {
            loadingText("正在生成视频...");
        }
    }

    public class LoadingUpload : Loading
    {
        public LoadingUpload()
        {
            loadingText("正在上传...");
        }
    }

    public class LoadingSave : Loading
    {
        public LoadingSave()
        {
            loadingText("正在保存...");
        }
    }
}
