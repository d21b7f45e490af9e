/*
 * Lets the player manage equipment for a list of people, one person at a time. OnDisplay takes a
 * Tuple of the list and a starting index, stores both and wires every button. Next and Pre move
 * the index with wrap-around. The equip buttons open EquipWindow for the current person and slot;
 * the discharge buttons return the slot's item to the item manager and empty the slot. Update
 * redraws all seven slots from the current person's Equip dictionary every frame, so any change
 * shows on the next frame, and then calls CalPeople for that person.
 */
using IxraTor.Core;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;
using EnumerateNameSpace;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Linq;

public class EquipUI : UIBase
{
    /// <summary>
    /// List passed in by the caller; hero is an index into it, not a person ID.
    /// </summary>
    List<Personal> people;
    int hero;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        // Any other argument type makes pro null, and reading Item1 then throws
        // NullReferenceException.
        var pro = args as Tuple<List<Personal>,int>;
        people = pro.Item1;
        hero = pro.Item2;

        this.Get<Button>("Close").onClick.SetListener(Close);
        this.Get<Button>("Next").onClick.SetListener(()=> SetPeopleID(true));
        this.Get<Button>("Pre").onClick.SetListener(() => SetPeopleID(false));
        // Each slot is named by a string key that must match the Equip dictionary keys Update
        // checks.
        this.Get<Button>("EquipHead").onClick.SetListener(() => Equip("Head"));
        this.Get<Button>("EquipBody").onClick.SetListener(() => Equip("Body"));
        this.Get<Button>("EquipHandFight").onClick.SetListener(() => Equip("HandFight"));
        this.Get<Button>("EquipHandShoot").onClick.SetListener(() => Equip("HandShoot"));
        this.Get<Button>("EquipGun").onClick.SetListener(() => Equip("Gun"));
        this.Get<Button>("EquipThrow").onClick.SetListener(() => Equip("Throw"));
        this.Get<Button>("EquipPet").onClick.SetListener(() => Equip("Pet"));
        this.Get<Button>("DischargeButtonHead").onClick.SetListener(() => DischargeButton("Head"));
        this.Get<Button>("DischargeButtonBody").onClick.SetListener(() => DischargeButton("Body"));
        this.Get<Button>("DischargeButtonHandFight").onClick.SetListener(() => DischargeButton("HandFight"));
        this.Get<Button>("DischargeButtonHandShoot").onClick.SetListener(() => DischargeButton("HandShoot"));
        this.Get<Button>("DischargeButtonGun").onClick.SetListener(() => DischargeButton("Gun"));
        this.Get<Button>("DischargeButtonThrow").onClick.SetListener(() => DischargeButton("Throw"));
        this.Get<Button>("DischargeButtonPet").onClick.SetListener(() => DischargeButton("Pet"));

    }

    /// <summary>
    /// Wraps the index in both directions. Example with 3 people: Next from 2 goes to 0, and Pre
    /// from 0 goes to 2. With an empty list the index becomes 0 or -1, and Update then throws on
    /// people[hero].
    /// </summary>
    void SetPeopleID(bool Next)
    {
        if (Next)
        {
            hero++;
            if(hero >= people.Count)
            {
                hero = 0;
            }
        }
        else
        {
            hero--;
            if(hero < 0)
            {
                hero = people.Count - 1;
            }
        }
    }

    /// <summary>
    /// Passes the current person and the slot name to EquipWindow as an object array.
    /// </summary>
    void Equip(string equipType)
    {
        MonoSingleton<UIManager>.Instance.Open("EquipWindow", 0, "EquipWindow", new object[] { people[hero], equipType });
    }

    /// <summary>
    /// The item is handed back before the key is removed, because the lookup needs the key. This
    /// button is only active while the slot is filled, so the lookup finds an item.
    /// </summary>
    void DischargeButton(string equipType)
    {
        GameMgr.Get<IItemManager>().AddEquip(people[hero].Equip[equipType], 1);

        people[hero].Equip.Remove(equipType);
    }

    /// <summary>
    /// Runs every frame and loads sprites each time. For each slot, a filled slot disables its
    /// equip button, shows its image at full alpha and shows its discharge button; an empty slot
    /// makes the image fully transparent instead.
    /// </summary>
    void Update()
    {
        var personal = people[hero];

        this.Get<Text>("Name").text =   personal.Name;
        this.Get<Image>("Hero").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + personal.ImageId);

        this.Get<Button>("EquipHead").interactable = !personal.Equip.ContainsKey("Head");
        _gos["EquipHead"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Head") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        // The sprite is set only for a filled slot; an empty slot keeps its old sprite but stays
        // invisible through alpha 0.
        if (personal.Equip.ContainsKey("Head"))
            _gos["EquipHead"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Head"].ImgID);
        _gos["EquipHead"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Head") ? personal.Equip["Head"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHead"].SetActive(personal.Equip.ContainsKey("Head"));

        this.Get<Button>("EquipBody").interactable = !personal.Equip.ContainsKey("Body");
        _gos["EquipBody"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Body") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Body"))
            _gos["EquipBody"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Body"].ImgID);
        _gos["EquipBody"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Body") ? personal.Equip["Body"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonBody"].SetActive(personal.Equip.ContainsKey("Body"));

        this.Get<Button>("EquipHandShoot").interactable = !personal.Equip.ContainsKey("HandShoot");
        _gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("HandShoot") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("HandShoot"))
            _gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["HandShoot"].ImgID);
        _gos["EquipHandShoot"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("HandShoot") ? personal.Equip["HandShoot"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHandShoot"].SetActive(personal.Equip.ContainsKey("HandShoot"));

        this.Get<Button>("EquipHandFight").interactable = !personal.Equip.ContainsKey("HandFight");
        _gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("HandFight") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("HandFight"))
            _gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["HandFight"].ImgID);
        _gos["EquipHandFight"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("HandFight") ? personal.Equip["HandFight"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHandFight"].SetActive(personal.Equip.ContainsKey("HandFight"));

        this.Get<Button>("EquipGun").interactable = !personal.Equip.ContainsKey("Gun");
        _gos["EquipGun"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Gun") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Gun"))
            _gos["EquipGun"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Gun"].ImgID);
        _gos["EquipGun"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Gun") ? personal.Equip["Gun"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonGun"].SetActive(personal.Equip.ContainsKey("Gun"));

        this.Get<Button>("EquipThrow").interactable = !personal.Equip.ContainsKey("Throw");
        _gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Throw") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Throw"))
            _gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Throw"].ImgID);
        _gos["EquipThrow"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Throw") ? personal.Equip["Throw"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonThrow"].SetActive(personal.Equip.ContainsKey("Throw"));

        this.Get<Button>("EquipPet").interactable = !personal.Equip.ContainsKey("Pet");
        _gos["EquipPet"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Pet") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Pet"))
            _gos["EquipPet"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Pet"].ImgID);
        // The pet slot uses its own empty-slot text key instead of Key_NoEquip.
        _gos["EquipPet"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Pet") ? personal.Equip["Pet"].Name : Singleton<Localization>.Instance.GetText("Key_NoPet");
        _gos["DischargeButtonPet"].SetActive(personal.Equip.ContainsKey("Pet"));

        // Called every frame for the person shown, after the slots are drawn.
        GameMgr.Get<IPeopleEvent>().CalPeople(personal);//检查升级数值
    }
    /// <summary>
    /// Closes by passing this instance to the UI manager.
    /// </summary>
    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }
}
