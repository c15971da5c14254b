// Stand-in for NodeCanvas and ParadoxNotion (a store asset, not served by any registry): an action
// task that runs on its agent until it ends, and blackboard parameters.
using System;

namespace NodeCanvas.Framework
{
    public abstract class ActionTask<T> where T : class
    {
        bool _running;

        public T agent { get; private set; }

        /// <summary>Runs the task on the agent, updating it until it ends.</summary>
        public void Execute(T agent)
        {
            this.agent = agent;
            for (_running = true; _running;) OnUpdate();
        }

        protected virtual void OnUpdate() { }
        protected void EndAction() => _running = false;
    }

    public class BBParameter<T>
    {
        public T value { get; set; }
    }

    public class BlackboardOnlyAttribute : Attribute { }
}

namespace ParadoxNotion.Design
{
    public class CategoryAttribute : Attribute { public CategoryAttribute(string category) { } }
    public class NameAttribute : Attribute { public NameAttribute(string name) { } }
}
