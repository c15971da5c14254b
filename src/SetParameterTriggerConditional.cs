/*
 * Animator action task that compares two blackboard vectors, optionally inverted, fires one of two
 * triggers based on the result, and ends after one update. currentTriggerName remembers the last
 * trigger set, so the same trigger is not set twice and the previous one is reset before a new
 * one.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Animator")]
[Name("Set Parameter Trigger (Conditional)")]
public class SetParameterTriggerConditional : ActionTask<Animator>
{
    public bool invertCondition = false;

    [BlackboardOnly]
    public BBParameter<Vector3> parameter;
    public BBParameter<Vector3> value;
    public BBParameter<string> currentTriggerName;
    public BBParameter<string> trueTriggerName;
    public BBParameter<string> falseTriggerName;

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (CheckCondition())
        {
            SetTrigger(trueTriggerName.value);
        }
        else
        {
            SetTrigger(falseTriggerName.value);
        }

        EndAction();
    }

    bool CheckCondition()
    {
        if (invertCondition)
        {
            // Unity's Vector3 equality operators compare approximately, not by exact float
            // equality.
            return parameter.value != value.value;
        }
        else
        {
            return parameter.value == value.value;
        }
    }

    void SetTrigger(string triggerName)
    {
        // Nothing happens when the chosen name already matches currentTriggerName; a null or empty
        // name only resets the current trigger.
        if (triggerName != currentTriggerName.value)
        {
            if (!string.IsNullOrEmpty(currentTriggerName.value))
            {
                agent.ResetTrigger(currentTriggerName.value);
            }

            currentTriggerName.value = triggerName;

            if (!string.IsNullOrEmpty(triggerName))
            {
                agent.SetTrigger(triggerName);
            }
        }
    }
}
