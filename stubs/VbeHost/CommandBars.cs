// Stand-in for the editor's command bars: named bars, their controls (buttons, popups with their
// own bar, combo boxes), and the click events of each control. Held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Vbe.Interop;

namespace VbeHost
{
    public class Bars : CommandBars
    {
        public readonly List<Bar> Items = new List<Bar>();

        public Bars()
        {
            foreach (var name in new[] { "Menu Bar", "Code Window", "Code Window (Break)", "Tools" })
                Items.Add(new Bar(name, this));
        }

        public CommandBar ActiveMenuBar
        {
            get { return Items[0]; }
        }

        /// <summary>
        /// A 1-based index or a bar's name; anything else throws, as the editor does.
        /// </summary>
        public CommandBar this[object Index]
        {
            get { return Lookup.ByIndexOrName(Items, Index, b => b.Name, "Invalid procedure call or argument"); }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            var bar = new Bar(Name is string ? (string)Name : "Custom " + (Items.Count + 1), this);
            Items.Add(bar);
            return bar;
        }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
        {
            return Find(Type, Id, Tag, Visible).FirstOrDefault();
        }

        public CommandBarControls FindControls(object Type, object Id, object Tag, object Visible)
        {
            var found = new Controls(null);
            found.Items.AddRange(Find(Type, Id, Tag, Visible));
            return found.Items.Count == 0 ? null : found;
        }

        private IEnumerable<ControlBase> Find(object type, object id, object tag, object visible)
        {
            return Items.SelectMany(b => b.All())
                .Where(c => type == System.Type.Missing || c.Type == (MsoControlType)Convert.ToInt32(type))
                .Where(c => id == System.Type.Missing || c.Id == Convert.ToInt32(id))
                .Where(c => tag == System.Type.Missing || c.Tag == (string)tag)
                .Where(c => visible == System.Type.Missing || !Convert.ToBoolean(visible) || c.Visible);
        }
    }

    public class Bar : CommandBar
    {
        private readonly Bars owner;

        public Bar(string name, Bars owner)
        {
            Name = name;
            this.owner = owner;
            Controls = new Controls(this);
        }

        public string Name { get; private set; }

        public CommandBarControls Controls { get; private set; }

        public MsoBarProtection Protection { get; set; }

        public bool Visible { get; set; }

        public List<ControlBase> Items
        {
            get { return ((Controls)Controls).Items; }
        }

        public void Delete()
        {
            if (owner != null)
                owner.Items.Remove(this);
        }

        public IEnumerable<ControlBase> All()
        {
            foreach (var control in Items)
            {
                yield return control;
                var popup = control as BarPopup;
                if (popup != null)
                    foreach (var child in popup.Bar.All())
                        yield return child;
            }
        }
    }

    public class Controls : CommandBarControls
    {
        public readonly List<ControlBase> Items = new List<ControlBase>();
        private readonly Bar bar;

        public Controls(Bar bar)
        {
            this.bar = bar;
        }

        /// <summary>
        /// Adds a button, a popup or a combo box before the 1-based index Before, or at the end.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            var type = Type == System.Type.Missing ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
            ControlBase control;
            switch (type)
            {
                case MsoControlType.msoControlButton:
                    control = new BarButton();
                    break;
                case MsoControlType.msoControlPopup:
                    control = new BarPopup();
                    break;
                case MsoControlType.msoControlEdit:
                case MsoControlType.msoControlDropdown:
                case MsoControlType.msoControlComboBox:
                    control = new BarComboBox();
                    break;
                default:
                    throw new ArgumentException("Invalid procedure call or argument");
            }
            control.Type = type;
            control.Id = Id == System.Type.Missing ? 1 : Convert.ToInt32(Id);
            control.Owner = this;
            int position = Before == System.Type.Missing ? Items.Count + 1 : Convert.ToInt32(Before);
            Items.Insert(Math.Min(Math.Max(position, 1), Items.Count + 1) - 1, control);
            return control;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public CommandBarControl this[object Index]
        {
            get { return Items[Convert.ToInt32(Index) - 1]; }
        }
    }

    /// <summary>
    /// The click events of one control, raised through the _dispCommandBarControlEvents
    /// connection point.
    /// </summary>
    public class ClickEvents : EventSource<_dispCommandBarControlEvents>, CommandBarEvents
    {
    }

    public abstract class ControlBase : CommandBarControl
    {
        public string Caption { get; set; }

        public string Tag { get; set; }

        public MsoControlType Type { get; set; }

        public bool Visible { get; set; } = true;

        public int Id { get; set; }

        public Controls Owner { get; set; }

        public ClickEvents ClickEvents { get; } = new ClickEvents();

        public void Delete(object Temporary)
        {
            Owner.Items.Remove(this);
        }

        /// <summary>
        /// A click as a user makes it: every advised sink hears it.
        /// </summary>
        public void Click()
        {
            bool handled = false, cancelDefault = false;
            foreach (var sink in ClickEvents.Point.Sinks<_dispCommandBarControlEvents>())
                sink.Click(this, ref handled, ref cancelDefault);
        }
    }

    public class BarButton : ControlBase, CommandBarButton
    {
        public int FaceId { get; set; }
    }

    public class BarPopup : ControlBase, CommandBarPopup
    {
        public BarPopup()
        {
            Bar = new Bar(null, null);
        }

        public Bar Bar { get; private set; }

        public CommandBar CommandBar
        {
            get { return Bar; }
        }

        public CommandBarControls Controls
        {
            get { return Bar.Controls; }
        }
    }

    public class BarComboBox : ControlBase, CommandBarComboBox
    {
        public readonly List<string> Items = new List<string>();

        public string this[int Index]
        {
            get { return Items[Index - 1]; }
            set { Items[Index - 1] = value; }
        }

        public int ListCount
        {
            get { return Items.Count; }
        }
    }
}
