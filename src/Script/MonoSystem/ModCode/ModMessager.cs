/// <summary>
/// Mod message kinds, from details received through upload start and finish.
/// </summary>
public enum ModMsg
{
    No,
    ReceiveModDetails,
    StartUpload,
    UploadFinish
}
