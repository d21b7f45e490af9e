/// <summary>
/// Interface for city people data and seeds by city id, placing Personal or typed counts into
/// cities, taking or removing people by id, and KnowPeople.
/// </summary>
public interface ICityPeopleManager
{
    CityPeopleData GetCityPeopleDatas();
    CityPeole GetCityPeopleData(int cityId);
    CityPeopleSeed GetCityPeopleSeed(int cityId);

    void PutPeopleToCity(Personal people, int cityId);
    void PutPeopleToClosetCity(Personal people);
    void PutTypePeopleToCity(int type, int cityId, int count, out bool isNull);
    bool GetPeopleFromCity(int peopleId);
    void RemovePeopleFromList(int peopleId);

    bool KnowPeople(float rate, int knowValue);
}
