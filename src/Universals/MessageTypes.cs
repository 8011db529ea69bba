namespace HomeWorking.Universals
{
    /// <summary>
    /// Protocol numbers of the replies the program sends to the engine.
    /// </summary>
    public enum ReceiveMessageType
    {
        /// <summary>
        /// 通话状态
        /// </summary>
        CommonMsgType = 1002,

        /// <summary>
        /// 进入办公室申请的答复（同意/拒绝）
        /// </summary>
        EnterOfficeReplyType = 1004,

        /// <summary>
        /// 取消进入办公室申请
        /// </summary>
        LeaveOfficePzReplyType = 1005
    }

    /// <summary>
    /// Protocol numbers of the requests the program sends to the engine.
    /// </summary>
    public enum SendType
    {
        /// <summary>
        /// 获取人员信息
        /// </summary>
        GetPersonDetail = 1006,

        /// <summary>
        /// 发送聊天消息
        /// </summary>
        SendChatMsg = 1008
    }
}
