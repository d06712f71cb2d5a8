// Stand-in for Office's command bars (Microsoft.Office.Core), which Outlook 2002 to 2007 show as
// toolbars in its windows; Office is not here. Only the members that the add-in calls, plus
// Execute, with which a host clicks a button.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton, msoControlEdit }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    /// <summary>Named only by a using alias in the add-in.</summary>
    public class COMAddIn
    {
    }

    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> list = new List<CommandBar>();

        /// <summary>The bar with that name, or null.</summary>
        public CommandBar this[object Index]
        {
            // A name with no such bar gives null in this stub, unlike Office, which throws.
            get { return list.Find(b => b.Name == (string)Index); }
        }

        /// <summary>
        /// Position, MenuBar and Temporary are ignored here, and a name already in use adds a
        /// second bar, where Office refuses it with an error.
        /// </summary>
        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            CommandBar bar = new CommandBar(this, (string)Name);
            list.Add(bar);
            return bar;
        }

        internal void Remove(CommandBar bar)
        {
            list.Remove(bar);
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class CommandBar
    {
        private readonly CommandBars owner;

        internal CommandBar(CommandBars owner, string name)
        {
            this.owner = owner;
            Name = name;
            Controls = new CommandBarControls();
        }

        public string Name { get; private set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; private set; }

        /// <summary>The first control with that tag (and type, when one is given), or null.</summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            foreach (CommandBarControl control in Controls)
                if (control.Tag == (string)Tag && (!(Type is MsoControlType) || control.Type == (MsoControlType)Type))
                    return control;
            return null;
        }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> list = new List<CommandBarControl>();

        /// <summary>
        /// Id, Parameter, Before and Temporary are ignored in this stub: the control always goes
        /// last, and any type other than msoControlEdit gives a button.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control = (MsoControlType)Type == MsoControlType.msoControlEdit
                ? (CommandBarControl)new CommandBarComboBox() : new CommandBarButton();
            list.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class CommandBarControl
    {
        internal CommandBarControl(MsoControlType type)
        {
            Type = type;
        }

        public MsoControlType Type { get; private set; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool BeginGroup { get; set; }
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton() : base(MsoControlType.msoControlButton)
        {
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Clicks the button.</summary>
        public void Execute()
        {
            bool cancelDefault = false;
            if (Click != null)
                Click(this, ref cancelDefault);
        }
    }

    public class CommandBarComboBox : CommandBarControl
    {
        internal CommandBarComboBox() : base(MsoControlType.msoControlEdit)
        {
        }

        public string Text { get; set; }
    }
}
