/*
 * Writes each new king rule into the next numbered text slot. The count rises first, so the first
 * rule fills KingRules1 as "Rule 1: …".
 */
using UnityEngine;
using Mirror;

public class KingRuleManager : MonoBehaviour
{
    public int ruleCount = 0;
    
    [SerializeField]
    private GameObject _kingRulesWindow;

    public void SetNewRule(string newRule)
    {
        Debug.Log("Setting new rule");
        ruleCount++;
        _kingRulesWindow.transform.Find("KingRules"+ruleCount).GetComponent<UnityEngine.UI.Text>().text = "Rule " + ruleCount + ": " + newRule;
    }
}
