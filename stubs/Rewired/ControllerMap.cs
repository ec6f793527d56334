// Stand-in for Rewired's controller maps: a map of one category holding an element per action,
// each with its enabled state; the layout manager's rule sets; the actions.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class ControllerMap
    {
        private readonly List<ActionElementMap> elements;

        internal ControllerMap(string categoryName, IEnumerable<ActionElementMap> elements)
        {
            this.categoryName = categoryName;
            this.elements = elements.ToList();
        }

        public string categoryName { get; }

        public bool enabled { get; set; } = true;

        public IEnumerable<ActionElementMap> AllMaps => elements;
    }

    public class ActionElementMap
    {
        internal ActionElementMap(int actionId) => this.actionId = actionId;

        public int actionId { get; }

        public bool enabled { get; set; } = true;
    }

    public class InputAction
    {
        internal InputAction(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; }

        public string name { get; }
    }

    /// <summary>
    /// Keeps its rule sets; Apply has nothing to load in the stand-in (no layouts).
    /// </summary>
    public class ControllerMapLayoutManager
    {
        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        public void Apply()
        {
        }

        public class RuleSet
        {
            public bool enabled { get; set; }

            public string tag { get; set; }
        }
    }
}
