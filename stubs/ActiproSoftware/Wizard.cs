// Stand-in for Actipro's Wizard: shows the WizardPages written inside it one at a time, in their order,
// with the page's Caption and Description above it and the Help, Back, Next, Finish and Cancel buttons below.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Controls.Wizard
{
    [ContentProperty("Items")]
    public class Wizard : ContentControl
    {
        private Collection<WizardPage> m_items = new Collection<WizardPage>();
        private Stack<WizardPage> m_history = new Stack<WizardPage>();
        private WizardPage m_selectedPage;
        private TextBlock m_caption = new TextBlock();
        private TextBlock m_description = new TextBlock();
        private Border m_pageHost = new Border();
        private Button m_helpButton;
        private Button m_backButton;
        private Button m_nextButton;
        private Button m_finishButton;

        public Wizard()
        {
            StackPanel header = new StackPanel();
            header.Margin = new Thickness(10);
            m_caption.FontWeight = FontWeights.Bold;
            m_caption.FontSize = 14;
            m_description.TextWrapping = TextWrapping.Wrap;
            header.Children.Add(m_caption);
            header.Children.Add(m_description);
            DockPanel.SetDock(header, Dock.Top);

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            m_helpButton = AddButton(buttons, "Help", Help_Click);
            m_helpButton.Visibility = Visibility.Collapsed;
            m_backButton = AddButton(buttons, "< Back", Back_Click);
            m_nextButton = AddButton(buttons, "Next >", Next_Click);
            m_finishButton = AddButton(buttons, "Finish", Finish_Click);
            AddButton(buttons, "Cancel", Cancel_Click);
            DockPanel.SetDock(buttons, Dock.Bottom);

            m_pageHost.Margin = new Thickness(10);
            DockPanel panel = new DockPanel();
            panel.Children.Add(header);
            panel.Children.Add(buttons);
            panel.Children.Add(m_pageHost);
            Content = panel;
        }

        public event EventHandler<WizardSelectedPageChangeEventArgs> SelectedPageChanging;

        public event RoutedEventHandler Help;

        public Collection<WizardPage> Items
        {
            get { return m_items; }
        }

        public WizardPage SelectedPage
        {
            get { return m_selectedPage; }
        }

        public WizardPageSequenceType PageSequenceType { get; set; }

        public bool WindowCloseOnCancel { get; set; }

        public bool WindowCloseOnFinish { get; set; }

        public bool HelpButtonVisible
        {
            get { return m_helpButton.Visibility == Visibility.Visible; }
            set { m_helpButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (m_items.Count > 0)
            {
                ShowPage(m_items[0]);
            }
        }

        private Button AddButton(Panel panel, string text, RoutedEventHandler click)
        {
            Button button = new Button();
            button.Content = text;
            button.Width = 75;
            button.Margin = new Thickness(4, 0, 4, 10);
            button.Click += click;
            panel.Children.Add(button);
            return button;
        }

        private void ShowPage(WizardPage page)
        {
            m_selectedPage = page;
            m_pageHost.Child = page;
            m_caption.Text = page.Caption;
            m_description.Text = page.Description;

            int index = m_items.IndexOf(page);
            if (PageSequenceType == WizardPageSequenceType.Stack)
            {
                m_backButton.IsEnabled = m_history.Count > 0;
            }
            else
            {
                m_backButton.IsEnabled = index > 0;
            }
            m_nextButton.IsEnabled = index < m_items.Count - 1;
            m_finishButton.IsEnabled = index == m_items.Count - 1;
        }

        private void ChangePage(WizardPage newPage, WizardPageSelectionFlags flags)
        {
            WizardSelectedPageChangeEventArgs e = new WizardSelectedPageChangeEventArgs(m_selectedPage, newPage, flags);
            if (SelectedPageChanging != null)
            {
                SelectedPageChanging(this, e);
            }
            if (e.Cancel)
            {
                return;
            }
            if (PageSequenceType == WizardPageSequenceType.Stack)
            {
                if (flags == WizardPageSelectionFlags.Back)
                {
                    m_history.Pop();
                }
                else if (e.NewSelectedPage != m_selectedPage)
                {
                    m_history.Push(m_selectedPage);
                }
            }
            ShowPage(e.NewSelectedPage);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(m_items[m_items.IndexOf(m_selectedPage) + 1], WizardPageSelectionFlags.Next);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if (PageSequenceType == WizardPageSequenceType.Stack)
            {
                ChangePage(m_history.Peek(), WizardPageSelectionFlags.Back);
            }
            else
            {
                ChangePage(m_items[m_items.IndexOf(m_selectedPage) - 1], WizardPageSelectionFlags.Back);
            }
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            if (WindowCloseOnFinish)
            {
                Window.GetWindow(this).Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (WindowCloseOnCancel)
            {
                Window.GetWindow(this).Close();
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            if (Help != null)
            {
                Help(this, e);
            }
        }
    }
}
