/// <summary>
///     势力城市：有这个模块的城市由势力控制（城市的控制者由势力管理决定）。
/// </summary>
[System.Serializable]
[EditorName("势力城市")]
public class CityFractionData : CityModule
{
}
