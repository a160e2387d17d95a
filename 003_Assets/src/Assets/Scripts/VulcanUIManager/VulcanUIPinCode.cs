/*
 * Four-digit PIN keypad that logs in the user set through setSelectedUser. Each digit button
 * appends its label text, and the fourth digit triggers the check against the user's pin. A wrong
 * PIN plays a shake animation and then clears the entry. A correct PIN toggles the child
 * colliders, starts the login and chains coroutines that poll the shared VulcanUIManager.loading
 * flag. They fetch the learning path and then its summary, and finally open the panel that matches
 * the path type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vulcan.Objects.User;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Localization = Quarevo.Localization.Localization;

public class VulcanUIPinCode : MonoBehaviour
{
    public List<GameObject> m_Buttons;
    public List<GameObject> m_NotDigitsButton;
    public GameObject m_PinDisplay;
    public Animation m_PinAnim;

    /// <summary>
    /// UpdatePinDisplay uses its own literal 4, which has to stay in step with this value.
    /// </summary>
    private readonly int c_MaxDigitsNumber = 4;
    /// <summary>
    /// The % is replaced by the digit slot index 0 to 3 to find each fill indicator.
    /// </summary>
    private readonly string c_Pin = "PinPanel/PinDisplay/Pin%/Fill";

    private string PinCode = string.Empty;
    private User m_SelectedUser;
    /// <summary>
    /// Filled on a successful PIN; the same list goes back to ToggleColliders once the summary
    /// arrives.
    /// </summary>
    private List<BoxCollider> m_DisabledBoxColliders;

    private void Awake()
    {
        // A button's label text is the value it appends. The foreach variable is fresh on each
        // pass, so each delegate keeps its own button.
        foreach(var lButton in m_Buttons)
            VulcanUIManager.BindButton(lButton.GetComponent<Button>(), delegate() { OnPinClick(lButton.transform.GetComponentInChildren<Text>().text); });
    }
    private void OnEnable()
    {
        PinCode = string.Empty;
        // Entry is cleared and buttons re-enabled each time the keypad is shown, and OnDisable
        // turns them off again.
        m_Buttons.ForEach(button => button.GetComponent<Button>().interactable = true);
        m_NotDigitsButton.ForEach(button => button.GetComponent<Button>().interactable = true);
        UpdatePinDisplay();
    }
    private void OnDisable()
    {
        m_Buttons.ForEach(button => button.GetComponent<Button>().interactable = false);
        m_NotDigitsButton.ForEach(button => button.GetComponent<Button>().interactable = false);        
    }

    private void UpdatePinDisplay()
    {
        int lPinLength = PinCode.Length;

        // With two digits entered, slots 0 and 1 show their fill while slots 2 and 3 are hidden.
        for(int i = 0; i < 4; ++i)
            transform.Find(c_Pin.Replace("%", i.ToString())).gameObject.SetActive(i < lPinLength);
    }

    public void onBackspaceClick()
    {
        // Backspace on an empty entry does nothing.
        if(PinCode.Length > 0)
        {
            PinCode = PinCode.Remove(PinCode.Length - 1);
            UpdatePinDisplay();
        }
    }

    public void onResetClick()
    {
        PinCode = string.Empty;
        UpdatePinDisplay();
    }
    public void OnPinClick(string pPin)
    {
        if(PinCode.Length < c_MaxDigitsNumber)
        {
            PinCode += pPin;
            UpdatePinDisplay();
        }
        // Submission happens exactly when the length reaches the maximum, right after the digit
        // that completes it.
        if(PinCode.Length == c_MaxDigitsNumber)
            OnPinCodeEnter();
    }

    private void OnPinCodeEnter()
    {
        User user = m_SelectedUser;

        // setSelectedUser must have been called before this point.
        if(PinCode == m_SelectedUser.pin)
        {
            // The login callback clears this flag, and WaitForLogin polls it.
            VulcanUIManager.loading = true;
            m_DisabledBoxColliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());
            VulcanUIManager.ToggleColliders(m_DisabledBoxColliders);
            VulcanUIManager.Instance.HidePicodeCloseButton();
            VulcanManager.LoginTrainee(user, delegate ()
            {
                VulcanUIManager.loading = false;
            });
            StartCoroutine(WaitForLogin());
        }
        else
        {
            // WaitForShake clears the entry only after the animation stops, plus 0.1 s.
            m_PinAnim.Play("Shake");
            StartCoroutine(WaitForShake());
        }
    }

    IEnumerator WaitForShake()
    {
        do
        {
            yield return null;
        } while(m_PinAnim.isPlaying);
        yield return new WaitForSeconds(0.1f);
        onResetClick();
    }

    IEnumerator WaitForLogin()
    {
        do
        {
            yield return null;
        } while(VulcanUIManager.loading || VulcanManager.LoggedUser == null);

        VulcanUIManager.loading = true;
        VulcanManager.GetTraineeLearningPath(delegate ()
        {
            VulcanUIManager.loading = false;
        });
        StartCoroutine(WaitForLearningPathRetrieval());
    }
    IEnumerator WaitForLearningPathRetrieval()
    {
        do
        {
            yield return null;
        } while(VulcanUIManager.loading || VulcanManager.LearningPath == null);

        if(VulcanManager.LearningPath != null)
        {
            VulcanUIManager.loading = true;
            VulcanManager.GetTraineeLearningPathSummary(delegate ()
            {
                VulcanUIManager.loading = false;
            });
        }
        StartCoroutine(WaitForLearningPathSummaryRetrieval());
    }

    IEnumerator WaitForLearningPathSummaryRetrieval()
    {
        do
        {
            yield return null;
        } while(VulcanUIManager.loading || VulcanManager.LearningPathSummary == null);

        // Passes the colliders gathered on login back to ToggleColliders, then clears the PIN.
        VulcanUIManager.ToggleColliders(m_DisabledBoxColliders);
        onResetClick();

        // On a FREE path, the machines panel is shown when domains are used and the modules panel
        // otherwise. IMPOSED shows the imposed panel, and any other path type shows nothing.
        if(VulcanManager.LearningPath.pathType == LearningPathExercisesOrderEnum.FREE)
        {
            if(VulcanUIManager.Instance.GetUseDomains())
                VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_MachinesPanel);
            else
                VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ModulesPanel);
        }
        else if(VulcanManager.LearningPath.pathType == LearningPathExercisesOrderEnum.IMPOSED)
        {
            VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ImposedLearningPathPanel);
        }
    }

    public string GetPinCode()
    {
        return PinCode;
    }

    public void setSelectedUser(User pUser)
    {
        m_SelectedUser = pUser;
    }
}
