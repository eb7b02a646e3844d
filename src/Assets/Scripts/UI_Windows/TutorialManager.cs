/*
 * Tutorial requests go into a queue. Each one waits out its delay in its own coroutine, then waits
 * until no popup is showing and it heads the queue, and only then asks for the TutorialPopup
 * window. The popup's close callback clears the showing request, completes the tutorial and calls
 * the request's callback. Completed ids live in a set that the save system loads, saves and clears
 * through the three methods registered in Awake; they are stored by enum name. m_OnTutorialDelay
 * reports true when a request is queued and false once its popup has been asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DravatroSerialization;
using UnityEngine;
using ZenviTro;
using DaltaZo;

// Keeps which tutorials are complete (in the save) and shows a tutorial's help pages in a TutorialPopup.
// Closing its popup completes a tutorial, as does the action it teaches (CompleteTutorial).
public class TutorialManager : Singleton<TutorialManager>
{
    private const string SAVE_KEY = "TutorialManager";

    public Action<TutorialId> m_OnTutorialComplete;
    public Action m_OnUnlockAll;
    public Action<bool> m_OnTutorialDelay;

    private class Request
    {
        public TutorialId m_ID;
        public Action<TutorialId> m_Callback;
    }

    private TutorialData m_Data;
    private HashSet<TutorialId> m_Completed = new HashSet<TutorialId>();
    private List<Request> m_Queue = new List<Request>();
    private Request m_Showing = null;
    private TutorialPopup m_ShowingPopup = null;
    private bool m_Registered = false;

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();

        // With no data, ShowTutorial drops every request and help lookups return null.
        m_Data = Resources.Load<TutorialData>(TutorialData.DATA_PATH);
        if (m_Data == null)
        {
            Debug.LogError("Tutorial data not found: " + TutorialData.DATA_PATH);
        }

        Singleton<SaveGameManager>.Instance.Register(SAVE_KEY, LoadGame, SaveGame, ResetData);
        m_Registered = true;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Unregisters only what Awake registered, and only while the save manager still exists.
        if (m_Registered && Singleton<SaveGameManager>.Exists())
        {
            Singleton<SaveGameManager>.Instance.Unregister(SAVE_KEY);
        }
    }

    public void ShowTutorial(TutorialId i_ID, bool i_Force, float i_Delay = 0f, Action<TutorialId> i_Callback = null)
    {
        if (!i_Force && IsTutorialComplete(i_ID))
        {
            return;
        }

        // A tutorial with no data, or one already waiting or showing, is dropped, so repeated
        // calls do not stack popups.
        if (GetTutorialInfo(i_ID) == null || IsRequested(i_ID))
        {
            return;
        }

        Request l_Request = new Request();
        l_Request.m_ID = i_ID;
        l_Request.m_Callback = i_Callback;
        m_Queue.Add(l_Request);

        if (m_OnTutorialDelay != null)
        {
            m_OnTutorialDelay(true);
        }

        // Queue order is call order. A later request with a short delay still waits for an earlier
        // one with a long delay, because it must reach index 0 first.
        StartCoroutine(ShowAfterDelay(l_Request, i_Delay));
    }

    public bool IsTutorialComplete(TutorialId i_ID)
    {
        return m_Completed.Contains(i_ID);
    }

    public void CompleteTutorial(TutorialId i_ID)
    {
        // HashSet.Add returns false for an id already present, so m_OnTutorialComplete fires once
        // per tutorial.
        if (!m_Completed.Add(i_ID))
        {
            return;
        }

        if (m_OnTutorialComplete != null)
        {
            m_OnTutorialComplete(i_ID);
        }
    }

    // Marks every tutorial complete (skipping them) and tells the screens to unlock what they gated.
    public void UnlockAll()
    {
        // ALL is a value of the enum, so it is completed too. No per-tutorial m_OnTutorialComplete
        // is raised here.
        foreach (TutorialId l_ID in Enum.GetValues(typeof(TutorialId)))
        {
            m_Completed.Add(l_ID);
        }

        if (m_OnUnlockAll != null)
        {
            m_OnUnlockAll();
        }
    }

    public HelpInfo GetHelpData(string i_HelpID)
    {
        if (m_Data == null)
        {
            return null;
        }

        return m_Data.m_Helps.Find(h => h.m_Id == i_HelpID);
    }

    private TutorialInfo GetTutorialInfo(TutorialId i_ID)
    {
        if (m_Data == null)
        {
            return null;
        }

        // The enum name is compared with the data's m_Id string by exact match, so the data must
        // spell the name exactly.
        TutorialInfo l_Info = m_Data.m_Tutorials.Find(t => t.m_Id == i_ID.ToString());

        // "ALL" without its own entry: every help page of every tutorial, in order.
        if (l_Info == null && i_ID == TutorialId.ALL && m_Data.m_Tutorials.Count > 0)
        {
            // Built anew on each call. Tutorials [a, b] and [b, c] give [a, b, c], with each page
            // kept at its first place.
            l_Info = new TutorialInfo();
            l_Info.m_Id = i_ID.ToString();
            foreach (TutorialInfo l_Tutorial in m_Data.m_Tutorials)
            {
                foreach (string l_HelpID in l_Tutorial.m_HelpIds)
                {
                    if (!l_Info.m_HelpIds.Contains(l_HelpID))
                    {
                        l_Info.m_HelpIds.Add(l_HelpID);
                    }
                }
            }
        }

        return l_Info;
    }

    private bool IsRequested(TutorialId i_ID)
    {
        return (m_Showing != null && m_Showing.m_ID == i_ID) || m_Queue.Exists(r => r.m_ID == i_ID);
    }

    private IEnumerator ShowAfterDelay(Request i_Request, float i_Delay)
    {
        if (i_Delay > 0f)
        {
            yield return new WaitForSeconds(i_Delay);
        }

        // One popup at a time: the others wait their turn in the queue.
        while (m_Showing != null || m_Queue.IndexOf(i_Request) != 0)
        {
            // A popup taken away without its close button no longer holds the queue.
            if (m_Showing != null && m_ShowingPopup == null)
            {
                // Unity's == reports a destroyed window object as null, which is how a removed
                // popup is noticed.
                m_Showing = null;
            }
            yield return null;
        }

        m_Queue.Remove(i_Request);
        OpenPopup(i_Request);

        if (m_OnTutorialDelay != null)
        {
            m_OnTutorialDelay(false);
        }
    }

    private void OpenPopup(Request i_Request)
    {
        TutorialInfo l_Info = GetTutorialInfo(i_Request.m_ID);

        // m_Showing and m_ShowingPopup are set only once the window reports it was added and is a
        // TutorialPopup. If it is not, the request is simply gone.
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.TutorialPopup, () =>
        {
            TutorialPopup l_Popup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialPopup) as TutorialPopup;
            if (l_Popup != null)
            {
                m_Showing = i_Request;
                m_ShowingPopup = l_Popup;
                l_Popup.Init(l_Info, OnPopupClosed);
            }
        });
    }

    private void OnPopupClosed(TutorialId i_ID)
    {
        // State is cleared before CompleteTutorial and the callback run, so a listener that
        // requests another tutorial is not turned away by IsRequested.
        Request l_Request = m_Showing;
        m_Showing = null;
        m_ShowingPopup = null;
        CompleteTutorial(i_ID);

        if (l_Request != null && l_Request.m_Callback != null)
        {
            l_Request.m_Callback(i_ID);
        }
    }

    #region Save
    private void LoadGame(BinaryReader i_Reader)
    {
        // Loading replaces the completed set rather than merging into it.
        m_Completed.Clear();

        string[] l_IDs = null;
        DravatroSerializer<string[]>.Read(i_Reader, ref l_IDs, false);
        foreach (string l_Name in l_IDs)
        {
            TutorialId l_ID;
            // Names that match no enum value are skipped. Storing names rather than numbers keeps
            // saves valid when values are added or reordered.
            if (Enum.TryParse(l_Name, out l_ID))
            {
                m_Completed.Add(l_ID);
            }
        }
    }

    private void SaveGame(BinaryWriter i_Writer)
    {
        // Written as an array of enum names in the set's order; that order carries no meaning on
        // load.
        DravatroSerializer<string[]>.Write(i_Writer, m_Completed.Select(i => i.ToString()).ToArray(), false);
    }

    private void ResetData()
    {
        m_Completed.Clear();
    }
    #endregion
}
