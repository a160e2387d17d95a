/*
 * Wires the connect button to an online login through EnViConnector and the guest button to an
 * offline session, and exposes the typed credentials for the connector to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVLogin : MonoBehaviour
{
    [SerializeField] private Button m_ConnectionButton;
    [SerializeField] private Button m_GuestButton;
    [SerializeField] private InputField m_Login;
    [SerializeField] private InputField m_Password;
    [SerializeField] private EnViConnector m_EnviConnector;

    public string login { get { return m_Login.text; } }
    public string password { get { return m_Password.text; } }

    private void ConnectAndClear()
    {
        m_EnviConnector.Login();
        // Login() has already read the password as a call argument, so clearing the field
        // afterwards does not change the request.
        m_Password.text = "";
    }

    void Start()
    {
        m_ConnectionButton.onClick.AddListener(ConnectAndClear);
        m_GuestButton.onClick.AddListener(m_EnviConnector.Guest);
    }
}
