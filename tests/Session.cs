using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Vbe.Interop;
using VbeHost;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// One stand-in editor with the add-in connected as the editor connects it; disposing
    /// disconnects it.
    /// </summary>
    internal sealed class Session : IDisposable
    {
        public readonly Editor Editor = Program.Build();
        public readonly IDTExtensibility2 AddIn;

        public Session(params string[] module1)
        {
            var component = Add("Module1", module1);
            Editor.Open(component);
            AddIn = Program.Load(Editor);
        }

        public Project Project
        {
            get { return (Project)Editor.ActiveVBProject; }
        }

        public Component Add(string name, params string[] lines)
        {
            var component = Project.Components.Add(name, vbext_ComponentType.vbext_ct_StdModule);
            component.Module.AddFromString(string.Join("\r\n", lines));
            return component;
        }

        public void Select(int startLine, int startColumn = 1, int endLine = 0, int endColumn = 1)
        {
            Editor.ActiveCodePane.SetSelection(startLine, startColumn, endLine == 0 ? startLine : endLine, endColumn);
        }

        public void Click(string caption)
        {
            Program.FindMenuItem(Editor, caption).Click();
        }

        /// <summary>
        /// Clicks the menu item while each dialog that it opens is answered in turn: by a button's
        /// text, or by "=TEXT" typed into an input box and OK. Gives each dialog's caption and
        /// message.
        /// </summary>
        public List<string> ClickAnswering(string caption, params string[] answers)
        {
            return Dialogs.Answer(() => Click(caption), answers);
        }

        public string[] Lines(string module = "Module1")
        {
            var code = ((Component)Project.Components.Item(module)).Module;
            return Enumerable.Range(1, code.CountOfLines).Select(i => code[i, 1]).ToArray();
        }

        public void Dispose()
        {
            Program.Unload(AddIn);
            foreach (var window in Editor.WindowList.ToolWindows)
                window.Form.Dispose();
        }
    }

    internal static class Dialogs
    {
        public static List<string> Answer(Action job, params string[] answers)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                {
                    var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                    seen.Add(form.Text + ": " + message);
                    string answer = answers[Math.Min(seen.Count, answers.Length) - 1];
                    if (answer.StartsWith("="))
                    {
                        Controls(form).OfType<System.Windows.Forms.TextBox>().First().Text = answer.Substring(1);
                        answer = "OK";
                    }
                    Controls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
                }
            };
            timer.Start();
            try
            {
                job();
            }
            finally
            {
                timer.Dispose();
            }
            return seen;
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in Controls(child))
                    yield return grandChild;
            }
        }
    }
}
