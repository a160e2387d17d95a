/*
 * Drives the imposed learning path screen: it waits for the trainee's data, then shows either
 * completion or progress together with the next exercise to run. OnEnable starts a chain of
 * coroutines for login, then the learning path, then its summary. Each waits until the shared
 * VulcanUIManager.loading flag is false and its data is set before requesting the next item. When
 * the summary arrives, UpdateUI fills the screen. The details panel's validate action launches the
 * next exercise after checking that the simulator supports it and that the trainee has the right.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Vulcan;
using Vulcan.Objects.Pedagogy;
using Vulcan.Utils;
using Quarevo.Localization;
using Logger = Vulcan.Utils.Logger;

public class VulcanUIImposedLP : MonoBehaviour
{
    // UI 
    public Image m_Progress;
    public GameObject m_Trophy;
    public Text m_ProgressText;
    public Text m_Title;
    public Text m_InstructionText;
    public VulcanUIRightPanelDetails m_DetailsPanel;
    public VulcanUIDomainsManager m_DomainsManager;
    public VulcanUIModal m_Modal;
    public Button m_RetryButton;
    public Button m_ContinueButton;

    //Coroutines to wait asynchronous calls
    IEnumerator WaitForLearningPathRetrieval()
    {
        // The loop tests its condition after the body, so at least one frame always passes before
        // it can exit.
        do
        {
            yield return null;
        } while (VulcanUIManager.loading || VulcanManager.LearningPath == null);

        if (VulcanManager.LearningPath != null)
        {
            // loading is raised before each request and cleared in its callback, so the next
            // coroutine keeps waiting until that callback has run.
            VulcanUIManager.loading = true;
            VulcanManager.GetTraineeLearningPathSummary(() => {
                VulcanUIManager.loading = false;
            });
        }
        StartCoroutine(WaitForLearningPathSummaryRetrieval());

    }
    IEnumerator WaitForLogin()
    {
        do
        {
            yield return null;
        } while (VulcanUIManager.loading || VulcanManager.LoggedUser == null);


        VulcanUIManager.loading = true;
        VulcanManager.GetTraineeLearningPath(() => {
            VulcanUIManager.loading = false;
        });
        StartCoroutine(WaitForLearningPathRetrieval());
    }
    IEnumerator WaitForLearningPathSummaryRetrieval()
    {
        do
        {
            yield return null;
        } while (VulcanUIManager.loading || VulcanManager.LearningPathSummary == null);


        UpdateUI();
    }

    private void UpdateUI()
    {
        // Set the trophy if the learning path is completed
        if (VulcanManager.LearningPathSummary.status == ProgressionStatusEnum.DONE)
        {
            m_Trophy.SetActive(true);
            m_InstructionText.text = Localization.GetValue("COMPLETED_IMPOSED_LEARNING_PATH");
        }
        else
        {
            m_InstructionText.text = Localization.GetValue("IMPOSED_LEARNING_PATH_DESC");
            // Update the progress circle
            float lProgressCircleValue = VulcanManager.LearningPath.progress;
            // progress is a percentage, so 66.6 shows as "67%" and fills the circle to 0.666.
            m_ProgressText.text = Mathf.Round(lProgressCircleValue).ToString() + "%";
            m_Progress.fillAmount = lProgressCircleValue / 100f;

            // Get the first learning path exercise which is not fully completed
            Exercise lCurrentExerciseTBD = VulcanManager.LearningPath.exercises.Find(ex => ex.status != ExerciseStatusEnum.SUCCEED);
            // The next exercise is the first one, in path order, whose status is not SUCCEED.
            if (IsExerciseSupported(lCurrentExerciseTBD))
            {
                string lEexcerciseTitle = (lCurrentExerciseTBD.type == ExerciseTypeEnum.Dpe) ? Localization.GetValue(lCurrentExerciseTBD.tag) : lCurrentExerciseTBD.name;

                m_DetailsPanel.ShowValidateButton(true);
                m_DetailsPanel.Initialize(lEexcerciseTitle, lCurrentExerciseTBD.tag + ".DESC", () => {
                    // Once used, the validate button is hidden. Retry then relaunches the same
                    // exercise, and Continue returns to this panel.
                    m_DetailsPanel.ShowValidateButton(false);

                    if (VulcanManager.HasRight(lCurrentExerciseTBD))
                    {
                        VulcanUIManager.Instance.LaunchExercise(lCurrentExerciseTBD);
                        VulcanUIManager.BindButton(m_RetryButton, () => {
                            VulcanUIManager.Instance.LaunchExercise(lCurrentExerciseTBD);
                        }, true);
                        VulcanUIManager.BindButton(m_ContinueButton, () => {
                            VulcanUIManager.Instance.showPanel(gameObject);
                        }, true);
                    }
                    else // Right problem: Blocking Modal
                    {
                        // Without a right, a closable modal is shown and nothing is launched.
                        m_Modal.Initialize(Localization.GetValue("NO_RIGHT_EXERCISE"));
                        m_Modal.AddCloseModalButton(Localization.GetValue("OK"));

                        Debug.LogError("Simulator can't start this exercise");
                    }

                });
            }
            else
            {
                string lErrorMsg = "The next learning path exercise or its domain is not supported by this simulator";
                Logger.LogError(lErrorMsg);
                Debug.LogError(lErrorMsg);

                // An unsupported next exercise blocks the path: the modal's only button logs the
                // trainee out and returns to the classes panel.
                VulcanUIManager.Instance.m_Modal.Initialize(Localization.GetValue("LEARNING_PATH_SIM_ERROR"));
                VulcanUIManager.Instance.m_Modal.AddCustomActionButton(Localization.GetValue("OK"), () => {
                    VulcanUIManager.Instance.LogoutTrainee();
                    VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ClassesPanel);
                });

            }
        }
    }

    private void OnEnable()
    {
        m_Trophy.SetActive(false);
        // LearningPath must already be set when this panel is enabled, because its name is read
        // here before any waiting.
        m_Title.text = VulcanManager.LearningPath.name.ToUpper();
        StartCoroutine(WaitForLogin());
    }

    private void OnDisable()
    {
        // Leaving this panel leaves the details panel hidden, with its validate button off.
        m_DetailsPanel.ShowValidateButton(false);
        m_DetailsPanel.SetActive(false);
    }

    /// <summary>
    /// Check if the simulator is adapted for an exercise
    /// </summary>
    /// <param name="pExercise"> Exercise to start </param>
    /// <returns></returns>
    private bool IsExerciseSupported(Exercise pExercise)
    {
        // Because && binds tighter than ||, an exercise is rejected when its tag lacks the product
        // tag, or when domains are in use and its domain tag is not allowed.
        if (!pExercise.tag.Contains(VulcanUIManager.Instance.GetSimulatorConfiguration().GetProductTag()) ||
            !m_DomainsManager.m_AllowedDomains.Contains(pExercise.domain.tag) && VulcanUIManager.Instance.GetUseDomains())
            return false;

        return true;
    }
}
