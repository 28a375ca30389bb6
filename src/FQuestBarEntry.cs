/*
 * Holds one FQuestTask reference in a public field.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class FQuestBarEntry
{
    public FQuestTask task;
}
