/// <summary>
/// Contract for checking whether a city can be searched (with its grade) and showing a search.
/// </summary>
public interface ISearchCityManager
{
    bool CityCanSearch(int cityId, out int grade);
    void UpdateCityMatrial();
    void ShowSearch(int cityId, float mult);
}
