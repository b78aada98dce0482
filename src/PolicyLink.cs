/*
 * Opens a fixed privacy policy address through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
public class PolicyLink : MonoBehaviour
{
    public void PrivacyPolicyURL()
    {
        Application.OpenURL(@"https://privacy.example/policy");
    }
}
