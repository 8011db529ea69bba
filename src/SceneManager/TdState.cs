namespace HomeWorking.SceneManager
{
    /// <summary>
    /// None is 0 and each state after it counts up by one, so Stop is 1 and OpenWindow is 2.
    /// </summary>
    enum TdState
    {
        None, // 未创建3d场景
        Stop, //关闭3D窗口 
        OpenWindow, //正在启动3d窗口
        Init,
        Running,
        StartCloseWindow, //关闭窗口 
        ClosingWindow, //正在关闭3d窗口
        Close3dOk, //窗口已关闭
        CreateFail //创建失败
    }

}
