/// <summary>
/// 列表对话框：按钮排成列表的对话框，用法与DialogWindowUI相同
/// </summary>
public class DialogListWindowUI : DialogWindowUI
{
}
