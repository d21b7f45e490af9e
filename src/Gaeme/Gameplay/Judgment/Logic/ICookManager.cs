/*
 * Declares the cooking service: cook one dish or many from ingredient IDs, and look up or pick
 * recipes.
 */
using System.Collections.Generic;

public interface ICookManager
{
    CookData CookData { get; }
    List<Food> CookAll(List<int> ingredients, int count, bool learnRecipe = true);
    Food Cook(List<int> ingredients, bool learnRecipe = true);
    Recipe GetRecipe(int id);
    void GetRandomRecipe();
}
