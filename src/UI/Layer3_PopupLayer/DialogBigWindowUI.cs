/// <summary>
/// 大对话框：显示长文字（日志、说明）的对话框，用法与DialogWindowUI相同
/// </summary>
public class DialogBigWindowUI : DialogWindowUI
{
}
