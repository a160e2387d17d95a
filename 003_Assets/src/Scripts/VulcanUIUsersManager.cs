/*
 * Lists the users of a chosen class as buttons, one page at a time; picking one opens the PIN code
 * modal for that user. SetClass must come before GetPage, which reads the class id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.User;

public class VulcanUIUsersManager : VulcanUIListManager
{
    //Users
    public GameObject m_UserPrefab;
    public VulcanUIPinCode m_PinCode;

    private Class m_Class;

    /// <summary>
    /// Sets the class whose users are listed.
    /// </summary>
    /// <param name="pClass">The selected class.</param>
    public void SetClass(Class pClass)
    {
        m_Class = pClass;
    }

    public override void GetPage(int pPage)
    {
        VulcanUIManager.loading = true;
        // Page 2 with 10 per page asks for users 20 to 29. The callback runs before base.GetPage,
        // because GetUsersByClassId invokes it before returning, so the page count is already set;
        // 25 users give ceil(2.5) = 3 pages.
        VulcanManager.GetUsersByClassId(m_Class.id, pPage * m_MaxElementsPerPage, m_MaxElementsPerPage, () =>
        {
            VulcanUIManager.loading = false;
            m_PagesCount = VulcanManager.Users != null ? Mathf.CeilToInt((float)VulcanManager.Users.size / m_MaxElementsPerPage) : 0;
        });
        base.GetPage(pPage);
    }

    protected override void UpdateContent()
    {
        // Without a user list the loop has nothing to build and only the base update runs.
        foreach (User lUser in VulcanManager.Users?.List ?? new List<User>())
        {
            /// Create a new user
            var u = Instantiate(m_UserPrefab, m_List.transform);

            /// Name the user
            u.name = "User#" + lUser.id;

            /// Show the name of the user
            u.transform.Find("Text").GetComponent<Text>().text = lUser.firstName + " " + lUser.lastName.ToUpper();

            // Each pass of foreach has its own lUser, so each button selects its own user.
            VulcanUIManager.BindButton(u.GetComponent<Button>(), () => OnUserSelected(lUser), false);
        }

        base.UpdateContent();
    }

    private void OnUserSelected(User pSelectedUser)
    {
        m_PinCode.setSelectedUser(pSelectedUser);
        VulcanUIManager.Instance.ShowPincodeModal(true);
    }
}
