using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the league's spreadsheet web service at webServiceURL: every request is a form
/// POST with an action and a table name.
/// </summary>
public class CloudConnector : MonoBehaviour
{
    public string webServiceURL;
    // Goes up by one at every answer, so a caller can wait for the answer to its request.
    public static int lastResponseID = 0;
    static CloudConnector instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The table's rows go to RetrieveIFC.receiveTable.
    /// </summary>
    public static void GetTable(string tableName)
    {
        WWWForm form = new WWWForm();
        form.AddField("action", "getTable");
        form.AddField("table", tableName);
        instance.StartCoroutine(instance.send(form, tableName));
    }

    /// <summary>
    /// Appends one row to the table; each field is a column.
    /// </summary>
    public static void CreateProposalObject(Dictionary<string, string> fields, string tableName)
    {
        WWWForm form = new WWWForm();
        form.AddField("action", "createObject");
        form.AddField("table", tableName);
        foreach (KeyValuePair<string, string> field in fields)
        {
            form.AddField(field.Key, field.Value);
        }
        instance.StartCoroutine(instance.send(form, null));
    }

    IEnumerator send(WWWForm form, string tableName)
    {
        WWW www = new WWW(webServiceURL, form);
        yield return www;
        lastResponseID++;

        if (www.error != null)
        {
            Debug.Log("Web service error: " + www.error);
        }
        else if (tableName != null)
        {
            RetrieveIFC.instance.receiveTable(tableName, www.text);
        }
    }
}
