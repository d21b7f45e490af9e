/*
 * Declares the people-related actions the game calls, from pay and curing to eating, drinking,
 * sleeping, choosing a driver and estimating how many days food and water last.
 */
using System.Collections.Generic;

public interface IPeopleEvent
{
    void GetOffTheCar(int Pro0, int Pro1, int Pro2, int Pro3, List<int> par);
    void PayPeople(Personal p, bool isCar);
    bool CurePeople(int i, Items item);
    bool SelfCityCurePeople(int cityId, int mapId, Personal personal, bool money);
    void FixPeople(int value, int hero);
    void DrinkPeople(int i, Items item);
    void PeopleEat(int hero);
    /// <summary>
    /// EatFoodUI calls this with a team index and the chosen item, then redraws its list.
    /// </summary>
    void PeopleEat(int hero, Items item);
    void PeopleDrinkWater(int hero);
    void DrinkOil(int hero, int value);
    void PeopleCoffee(int hero);
    void AutoWait();
    void SetDriver(int hero);
    void Sleep(int time);
    void RecoverMood(int value, int peopleID, int type);
    void CalAllPeople();
    void CalPeople(Personal a);
    int FoodLastDays(out bool isNobodyEat);
    int WaterLastDays();
    Request CheckPay(Personal person, out int cost, out int mood, bool checkMinus = false);
}
