using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Server side state of a categories round: the category, the answers given and who gave the last one.
/// </summary>
public class Categories : MonoBehaviour
{
    private string category = "";
    private string lastAnswer = "";
    private uint lastPlayer;
    private List<string> answers = new List<string>();

    public void ClearAnswers()
    {
        answers.Clear();
        lastAnswer = "";
        lastPlayer = 0;
    }

    public void RegisterCategory(string newCategory)
    {
        category = newCategory;
    }

    /// <summary>
    /// False for an empty answer or one already given, ignoring case and outer spaces.
    /// </summary>
    public bool RegisterAnswer(string answer)
    {
        string trimmed = (answer ?? "").Trim();
        if (trimmed == "" || answers.Exists(a => string.Equals(a, trimmed, StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }
        answers.Add(trimmed);
        lastAnswer = trimmed;
        return true;
    }

    public void RegisterLastPlayer(uint playerId)
    {
        lastPlayer = playerId;
    }

    public uint GetLastPlayer()
    {
        return lastPlayer;
    }

    public string GetLastAnswer()
    {
        return lastAnswer;
    }

    public List<string> GetAnswerList()
    {
        return new List<string>(answers);
    }
}
