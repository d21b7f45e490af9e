using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;

public class Area : UIBase
{
    public int AreaID;
    public int Snacks;
    public int Food;
    public int Gas;
    public int Tire;
    public int Gear;
    public int Bullet;
    public int Gun;
    public int Knife;
}
