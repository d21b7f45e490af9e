/*
 * Lets the player assign, replace or remove the person holding a job in a city. OnDisplay binds
 * child objects, stores the argument, resets to page 0 and wires the close and page-switch
 * buttons. UpdateUI then fills the current holder panel, four candidate seats for the page, and
 * the requirement text. Each action button calls the city manager, runs the caller's callback,
 * then closes the window. The job's required stat is named in the Jobs table and read from each
 * person by reflection.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeCityPeopleWindow : UIBase
{
    /// <summary>
    /// Carries the city ID, the job slot, and a callback that runs after a person is hired or
    /// fired.
    /// </summary>
    public class ChangeCityPeopleWindowArg
    {
        public int cityID;
        public CityJob job;
        public Action callback;
        public ChangeCityPeopleWindowArg(int CityID, CityJob Job, Action Callback)
        {
            this.job = Job;
            this.cityID = CityID;
            this.callback = Callback;
        }
    }
    private ChangeCityPeopleWindowArg buildInfo;
    private SelfCity selfCity;
    private int CurPage;
    public override void OnDisplay(object args)
    {
        CollectObject();
        buildInfo = args as ChangeCityPeopleWindowArg;
        CurPage = 0;
        UpdateUI(CurPage);
        // Listeners are cleared before adding, so showing the window again does not stack
        // duplicate handlers on the same button.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Close(this);
        });
        _gos["SwitchBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["SwitchBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // With four or fewer people, everyone fits on page 0 and switching is ignored.
            // Otherwise, the page toggles between 0 and 1 only, which covers at most the first
            // eight people.
            if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count <= 4)
            {
                return;
            }
            CurPage = (CurPage == 0) ? 1 : 0;
            UpdateUI(CurPage);
        });
    }
    private void UpdateUI(int Page)
    {
        // The city data is fetched again from the current map on each redraw.
        selfCity = GameMgr.Get<ISelfCityManager>().GetCityData(buildInfo.cityID, MonoSingleton<App.Common.Data>.Instance.CurrentMap);
        // A job with a personal is filled, so the panel shows their portrait, name, fire button
        // and stat. Otherwise it shows the placeholder and hides the fire button.
        if (buildInfo.job.personal != null)
        {
            Personal per = buildInfo.job.personal;
            _gos["HeroMain"].transform.Find("Q").gameObject.SetActive(false);
            _gos["HeroMain"].transform.Find("Hero").gameObject.SetActive(true);
            _gos["HeroMain"].transform.Find("Hero").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + per.ImageId);
            _gos["HeroMain"].transform.Find("Name").GetComponent<Text>().text = per.Name;
            _gos["HeroMain"].transform.Find("Button").gameObject.SetActive(true);
            _gos["HeroMain"].transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            _gos["HeroMain"].transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Fires the current holder, then notifies the caller, then closes the window.
                GameMgr.Get<ISelfCityManager>().FirePeople(buildInfo.cityID, MonoSingleton<App.Common.Data>.Instance.CurrentMap, buildInfo.job, true);
                buildInfo.callback?.Invoke();
                UIManager.Instance.Close(this);
            });
            // NeedStatus holds the name of a property on the person. Its value is read by
            // reflection and shown after the stat's description.
            _gos["HeroMain"].transform.Find("Text").GetComponent<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatusDescription") + ": "
                                                                                + per.GetType().GetProperty(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatus")).GetValue(per);
        }
        else
        {
            _gos["HeroMain"].transform.Find("Q").gameObject.SetActive(true);
            _gos["HeroMain"].transform.Find("Hero").gameObject.SetActive(false);
            _gos["HeroMain"].transform.Find("Name").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("ChangeCityPeopleWindowScript_NotAssigned");
            _gos["HeroMain"].transform.Find("Button").gameObject.SetActive(false);
            _gos["HeroMain"].transform.Find("Text").GetComponent<Text>().text = "";
        }
        // Seat i shows entry i + 4*Page. With 6 people on page 1, seats 0 and 1 show people 4 and
        // 5, and seats 2 and 3 are hidden.
        for (int i = 0; i < 4; i++)
        {
            GameObject go = _gos["Window"].transform.Find("BG/Pivot/Seat" + i).gameObject;
            if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count <= i + 4 * Page)
            {
                go.SetActive(false);
                continue;
            }
            go.SetActive(true);
            // per is declared inside the loop, so each seat's click handler captures its own
            // person.
            Personal per = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i + 4 * Page];
            go.transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + per.ImageId);
            go.transform.Find("Name").GetComponent<Text>().text = per.Name;
            go.transform.Find("Text").GetComponent<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatusDescription") + ": "
                                                        + per.GetType().GetProperty(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatus")).GetValue(per);
            // Clearing listeners matters here because UpdateUI runs again on every page switch
            // with the same seat objects.
            go.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            go.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Puts the chosen person in the job, then runs the callback and closes the window.
                GameMgr.Get<ISelfCityManager>().ChangePeople(buildInfo.cityID, buildInfo.job, per);
                buildInfo.callback?.Invoke();
                UIManager.Instance.Close(this);
            });
        }
        // The requirement line is built from the job's name, stat description and required amount
        // in the Jobs table.
        _gos["BG2"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("ChangeCityPeopleWindowScript_Need", MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "Name"), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatusDescription"), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Jobs", buildInfo.job.jobName, "NeedStatusNum"));
    }
}
