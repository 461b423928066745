// The phone's renderer, as text: reads the pages on screen and the windows over them and writes
// one line per visible element (see README for the format). It also knows what each shown
// element does when tapped or set, so `tap` and `set` act on what the user sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZalviRen.Phone;
using ZalviRen.VLP.Views;

namespace ZalviRen.Host
{
    internal class Screen
    {
        private class Target
        {
            public List<string> Names;
            public List<string> Scope;
            public Action Tap;
            public bool Enabled;
        }

        private readonly List<string> lines = new List<string>();
        private readonly List<Target> targets = new List<Target>();
        private readonly List<(Action<string> Set, bool Enabled)> inputs = new List<(Action<string>, bool)>();
        private bool interactive = true;
        // While a row or a tappable view is drawn, the line its own tappable parts are added to.
        private int inlineLine = -1;
        private List<string> scope = new List<string>();

        public string Text => string.Concat(lines.Select(l => l + "\n"));

        public static List<Page> PagesOnScreen() => FormsAppCompatActivity.PagesOnScreen(Application.Current);

        public static Screen Read()
        {
            var screen = new Screen();
            var windows = PhoneSystem.Windows;
            if (PhoneSystem.Ended)
            {
                screen.lines.Add("== app closed ==");
                return screen;
            }
            screen.interactive = windows.Count == 0;
            if (PhoneSystem.OpenedUri != null)
                screen.lines.Add("== opened " + PhoneSystem.OpenedUri + " ==");
            else if (Application.Current?.MainPage != null)
                screen.DrawPage();
            else
                screen.lines.Add("== ==");
            screen.interactive = true;
            foreach (var window in windows)
                screen.DrawWindow(window);
            return screen;
        }

        public string Tap(string query)
        {
            var windows = PhoneSystem.Windows;
            if (windows.Count > 0)
            {
                foreach (var window in windows.Reverse())
                    if (window.Tap(query))
                        return null;
                return "no \"" + query + "\" in the dialog";
            }
            string scopeQuery = null, name = query;
            int arrow = query.IndexOf(" > ", StringComparison.Ordinal);
            if (arrow > 0)
            {
                scopeQuery = query.Substring(0, arrow).Trim();
                name = query.Substring(arrow + 3).Trim();
            }
            var candidates = targets.Where(t => scopeQuery == null || t.Scope.Any(s => s.Equals(scopeQuery, StringComparison.OrdinalIgnoreCase))).ToList();
            var target = candidates.FirstOrDefault(t => t.Names.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                ?? candidates.FirstOrDefault(t => t.Names.Any(n => n.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0));
            if (target == null)
                return "nothing to tap: " + query;
            if (!target.Enabled)
                return "disabled: " + query;
            target.Tap();
            return null;
        }

        public string Set(int number, string value)
        {
            if (number < 1 || number > inputs.Count)
                return "no input #" + number;
            if (!inputs[number - 1].Enabled)
                return "disabled: #" + number;
            try
            {
                inputs[number - 1].Set(value);
            }
            catch (FormatException e)
            {
                return e.Message;
            }
            return null;
        }

        private void DrawPage()
        {
            var pages = PagesOnScreen();
            // An open side menu is drawn instead of the detail: its page comes right after its FlyoutPage.
            int menuAt = pages.FindIndex(p => p is FlyoutPage flyout && flyout.IsPresented);
            bool menu = menuAt >= 0;
            if (menu)
                pages = pages.GetRange(0, menuAt + 2);
            Page page = pages.Last();
            bool navigationBar = pages.Any(p => p is NavigationPage);
            var toolbar = pages.SelectMany(p => p.ToolbarItems).ToList();
            TabbedPage tabs = pages.OfType<TabbedPage>().LastOrDefault();

            lines.Add(("== " + Title(page, navigationBar, menu)).TrimEnd() + " ==");
            if (navigationBar && !menu)
            {
                Begin("toolbar:");
                foreach (var item in toolbar.Where(i => !string.IsNullOrEmpty(i.Text)))
                    AddTarget(item.Text, () => ((IMenuItemController)item).Activate(), item.IsEnabled);
                End();
            }
            if (tabs != null && !menu)
            {
                Begin("tabs:");
                foreach (var child in tabs.Children)
                    AddTarget((child == tabs.CurrentPage ? "*" : "") + child.Title, () => tabs.CurrentPage = child, true, child.Title);
                End();
            }
            Walk(page);
        }

        /// <summary>The centre of the toolbar as JalrotraNavigationPage's renderer fills it.</summary>
        private static string Title(Page page, bool navigationBar, bool menu)
        {
            if (menu)
                return page.Title;
            if (!navigationBar)
                return "";
            switch (JalrotraNavigationPage.GetCenterMode(page))
            {
                case JalrotraNavigationPage.CenterMode.TitleSubtitle:
                    string subtitle = JalrotraNavigationPage.GetCenterSubtitle(page);
                    return JalrotraNavigationPage.GetCenterTitle(page) + (string.IsNullOrEmpty(subtitle) ? "" : " - " + subtitle);
                case JalrotraNavigationPage.CenterMode.Logo:
                    return "[logo]";
                default:
                    return page.Title;
            }
        }

        private void DrawWindow(IPhoneWindow window)
        {
            lines.Add("-- " + (string.IsNullOrEmpty(window.Title) ? "dialog" : window.Title) + " --");
            if (!string.IsNullOrEmpty(window.Message))
                lines.Add(window.Message);
            foreach (var item in window.Items)
                lines.Add("- " + item);
            var input = window.Input;
            if (input != null)
            {
                bool password = (input.InputType & (InputTypes.TextVariationPassword | InputTypes.NumberVariationPassword)) != 0;
                AddInput("entry", null, password ? Mask(input.Text) : input.Text, v => input.Text = v, true);
            }
            lines.Add(string.Join(" ", window.Buttons.Select(b => "[" + b + "]")));
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                return;
            if (element is Label tappableLabel && tappableLabel.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                DrawTappable(tappableLabel);
                return;
            }
            switch (element)
            {
                case Label label:
                    AddText(LabelText(label));
                    return;
                case Button button:
                    AddTarget(button.Text, () =>
                    {
                        var controller = (IButtonController)button;
                        controller.SendPressed();
                        controller.SendReleased();
                        controller.SendClicked();
                    }, IsEnabled(button));
                    return;
                case ImageButton imageButton:
                    // Only Clicked is sent. On a phone an ImageButton also raises Pressed and
                    // Released, as the Button case above sends them.
                    AddTarget(ImageName(imageButton.Source), () => ((IButtonController)imageButton).SendClicked(), IsEnabled(imageButton));
                    return;
                case Entry entry:
                    // Each set also raises Completed, which a phone raises only when the user
                    // finishes editing. Completed handlers therefore run after every set here.
                    AddInput("entry", entry.Placeholder, entry.IsPassword ? Mask(entry.Text) : entry.Text, v =>
                    {
                        entry.Text = entry.MaxLength >= 0 && v.Length > entry.MaxLength ? v.Substring(0, entry.MaxLength) : v;
                        ((IEntryController)entry).SendCompleted();
                    }, IsEnabled(entry) && !entry.IsReadOnly);
                    return;
                case Editor editor:
                    AddInput("editor", editor.Placeholder, editor.Text, v =>
                    {
                        editor.Text = v;
                        ((IEditorController)editor).SendCompleted();
                    }, IsEnabled(editor) && !editor.IsReadOnly);
                    return;
                case Switch toggle:
                    AddInput("switch", null, OnOff(toggle.IsToggled), v => toggle.IsToggled = ParseOnOff(v), IsEnabled(toggle));
                    return;
                case CheckBox checkBox:
                    AddInput("checkbox", null, OnOff(checkBox.IsChecked), v => checkBox.IsChecked = ParseOnOff(v), IsEnabled(checkBox));
                    return;
                case Picker picker:
                    AddInput("picker", picker.Title, picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "",
                        v => picker.SelectedIndex = PickerIndex(picker, v), IsEnabled(picker));
                    return;
                case Slider slider:
                    AddInput("slider", null, Number(slider.Value), v => slider.Value = ParseNumber(v), IsEnabled(slider));
                    return;
                case Stepper stepper:
                    AddInput("stepper", null, Number(stepper.Value), v => stepper.Value = ParseNumber(v), IsEnabled(stepper));
                    return;
                case WebView web:
                    AddText("web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html)" : ""));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        AddText("(busy)");
                    return;
                case ListView list:
                    DrawList(list);
                    return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                DrawTappable(view);
                return;
            }
            foreach (var child in Children(element))
                Walk(child);
        }

        /// <summary>A view with a tap gesture: one [line] named by the texts and images in it.</summary>
        private void DrawTappable(View view)
        {
            var names = new List<string>();
            CollectNames(view, names, true);
            string label = names.Count > 0 ? string.Join(" | ", names) : "(tap)";
            AddTarget(label, () =>
            {
                // SendTapped fires each recognizer once, whatever its NumberOfTapsRequired, so a
                // double-tap gesture answers a single tap here.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            }, IsEnabled(view), names.ToArray());
            DrawInside(names, () =>
            {
                foreach (var child in Children(view))
                    Walk(child);
            });
        }

        private void DrawList(ListView list)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement);
            // Every row is written and tappable, with no scrolling, whereas a phone's list shows
            // only the rows that fit its height.
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                        DrawCell(list, group.HeaderContent, "##", null);
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        var cell = group[i];
                        DrawCell(list, cell, "-", () => controller.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    var cell = items[i];
                    DrawCell(list, cell, "-", () => controller.NotifyRowTapped(index, cell));
                }
            }
            if (controller.FooterElement != null)
                Walk(controller.FooterElement);
        }

        private void DrawCell(ListView list, Cell cell, string prefix, Action tap)
        {
            bool enabled = cell.IsEnabled && IsEnabled(list);
            switch (cell)
            {
                case SwitchCell switchCell:
                    AddInput("switch", switchCell.Text, OnOff(switchCell.On), v => switchCell.On = ParseOnOff(v), enabled);
                    return;
                case EntryCell entryCell:
                    AddInput("entry", entryCell.Label, entryCell.Text, v =>
                    {
                        entryCell.Text = v;
                        ((IEntryCellController)entryCell).SendCompleted();
                    }, enabled);
                    return;
            }
            var names = new List<string>();
            if (cell is TextCell textCell)
            {
                if (!string.IsNullOrEmpty(textCell.Text))
                    names.Add(textCell.Text);
                if (!string.IsNullOrEmpty(textCell.Detail))
                    names.Add(textCell.Detail);
            }
            else if (cell is ViewCell viewCell && viewCell.View != null)
                CollectNames(viewCell.View, names, true);
            lines.Add(prefix + (names.Count > 0 ? " " + string.Join(" | ", names) : ""));
            if (tap != null && interactive)
                targets.Add(new Target { Names = names, Scope = scope.ToList(), Tap = tap, Enabled = enabled });
            if (cell is ViewCell rowCell && rowCell.View != null)
            {
                // Every text in the row names it for `tap ROW > ITEM`.
                var rowNames = new List<string>();
                CollectTexts(rowCell.View, rowNames);
                int previous = inlineLine;
                inlineLine = lines.Count - 1;
                DrawInside(rowNames, () => Walk(rowCell.View));
                inlineLine = previous;
            }
        }

        /// <summary>Draws the inside of a row or tappable view: its own texts are already on its line.</summary>
        private void DrawInside(List<string> names, Action draw)
        {
            var previousScope = scope;
            int previousLine = inlineLine;
            scope = scope.Concat(names).ToList();
            if (inlineLine < 0)
                inlineLine = lines.Count - 1;
            draw();
            scope = previousScope;
            inlineLine = previousLine;
        }

        /// <summary>Texts of labels (or names of images when there are no texts) not inside a nested tappable part.</summary>
        private static void CollectNames(Element element, List<string> names, bool top)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                return;
            if (!top && IsInteractive(element))
                return;
            if (element is Label label)
            {
                string text = LabelText(label);
                if (!string.IsNullOrWhiteSpace(text))
                    names.Add(text);
                return;
            }
            foreach (var child in Children(element))
                CollectNames(child, names, false);
            if (top && names.Count == 0)
                CollectImages(element, names);
        }

        private static void CollectTexts(Element element, List<string> texts)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                return;
            if (element is Label label && !string.IsNullOrWhiteSpace(LabelText(label)))
                texts.Add(LabelText(label));
            foreach (var child in Children(element))
                CollectTexts(child, texts);
        }

        private static void CollectImages(Element element, List<string> names)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                return;
            // Image, and image views of other libraries (CachedImage), show an ImageSource.
            if (element.GetType().GetProperty("Source", typeof(ImageSource))?.GetValue(element) is ImageSource source && ImageName(source) != "")
                names.Add(ImageName(source));
            foreach (var child in Children(element))
                if (!IsInteractive(child))
                    CollectImages(child, names);
        }

        private static bool IsInteractive(Element element)
        {
            return element is Button || element is ImageButton || element is InputView || element is Switch || element is CheckBox
                || element is Picker || element is Slider || element is Stepper || element is ListView
                || (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
        }

        private static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren;
            if (element is Grid)
                return children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            return children;
        }

        private void Begin(string title)
        {
            lines.Add(title);
            inlineLine = lines.Count - 1;
        }

        private void End()
        {
            if (lines[inlineLine].EndsWith(":"))
                lines.RemoveAt(inlineLine);
            inlineLine = -1;
        }

        private void AddText(string text)
        {
            if (inlineLine < 0 && !string.IsNullOrWhiteSpace(text))
                lines.Add(text);
        }

        private void AddTarget(string text, Action tap, bool enabled, params string[] names)
        {
            string token = "[" + text + "]" + (enabled ? "" : " (disabled)");
            if (inlineLine >= 0)
                lines[inlineLine] += " " + token;
            else
                lines.Add(token);
            if (interactive)
                targets.Add(new Target { Names = names.Length > 0 ? names.Append(text).ToList() : new List<string> { text }, Scope = scope.ToList(), Tap = tap, Enabled = enabled });
        }

        private void AddInput(string kind, string label, string value, Action<string> set, bool enabled)
        {
            string number = "#-";
            if (interactive)
            {
                inputs.Add((set, enabled));
                number = "#" + inputs.Count;
            }
            lines.Add(number + " " + kind + (string.IsNullOrEmpty(label) ? "" : " \"" + label + "\"") + ": " + value + (enabled ? "" : " (disabled)"));
        }

        private static bool IsEnabled(Element element)
        {
            // InputTransparent counts as disabled here, while on a phone a touch on such a view
            // goes through to what lies under it.
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement visual && (!visual.IsEnabled || visual.InputTransparent))
                    return false;
            return true;
        }

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        private static string ImageName(ImageSource source)
        {
            string file = (source as FileImageSource)?.File ?? "";
            int dot = file.LastIndexOf('.');
            return dot > 0 ? file.Substring(0, dot) : file;
        }

        private static string Mask(string text) => new string('*', text?.Length ?? 0);

        private static string OnOff(bool value) => value ? "on" : "off";

        private static bool ParseOnOff(string value)
        {
            switch (value.Trim().ToLowerInvariant())
            {
                case "on": case "true": case "yes": case "1": return true;
                case "off": case "false": case "no": case "0": return false;
                default: throw new FormatException("use on or off");
            }
        }

        private static string Number(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        private static double ParseNumber(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return number;
            throw new FormatException("not a number: " + value);
        }

        /// <summary>An item's text, else its index.</summary>
        private static int PickerIndex(Picker picker, string value)
        {
            for (int i = 0; i < picker.Items.Count; i++)
                if (string.Equals(picker.Items[i], value.Trim(), StringComparison.OrdinalIgnoreCase))
                    return i;
            if (int.TryParse(value, out int index) && index >= 0 && index < picker.Items.Count)
                return index;
            throw new FormatException("no such item: " + value);
        }
    }
}
