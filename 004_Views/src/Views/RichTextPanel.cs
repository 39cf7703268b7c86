/*
 * Shows an RTF document read from the assembly's embedded resources. It reloads whenever
 * RTFFileName changes and again each time the control is loaded. After each load, every hyperlink
 * in the document is hooked so that following it opens its address with the system's default
 * handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Reflection;

namespace Views
{
    public sealed partial class RichTextPanel : UserControl
    {
        public RichTextPanel()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// The change callback reloads the document; the value is appended to a fixed resource-name
        /// prefix to find the embedded RTF.
        /// </summary>
        public static readonly DependencyProperty RtfFileNameProperty = DependencyProperty.Register("RTFFileName", typeof(string), typeof(RichTextPanel), new UIPropertyMetadata(null, RTFFileNameChanged));
        /// <summary>
        /// Registered without metadata, so its default is 0, which the Loaded handler treats as
        /// unset.
        /// </summary>
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(RichTextPanel));

        public string RTFFileName
        {
            get { return (string)GetValue(RtfFileNameProperty); }
            set { SetValue(RtfFileNameProperty, value); }
        }

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }


        private static void RTFFileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextPanel ctrl = d as RichTextPanel;
            if(ctrl != null)
                ctrl.RTFFileNameChangedHndlr();
        }

        private void RTFFileNameChangedHndlr()
        {
            LoadContent();
        }

        private void LoadContent()
        {
            // A null name loads nothing and leaves the current document in place.
            if(RTFFileName != null)
            {

                // TextRange.Load replaces the whole document with the RTF from this stream.
                using(Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("GalteZo.resources.TutorialVideos.{0}", RTFFileName)))
                {
                    TextRange tr = new TextRange(RichTextEditor.Document.ContentStart, RichTextEditor.Document.ContentEnd);
                    tr.Load(s, DataFormats.Rtf);

                    // Register link to hyperlinks (RichTextBox doesn't have standard LinkClick event)
                    FlowDocument doc = RichTextEditor.Document;

                    // Steps through every context position from the start to the end of the
                    // document; GetNextContextPosition returns null past the end, which also stops
                    // the loop.
                    for(TextPointer pos = doc.ContentStart; pos != null && pos.CompareTo(doc.ContentEnd) <= 0; pos = pos.GetNextContextPosition(LogicalDirection.Forward))
                    {
                        // Each element has exactly one end position, so each hyperlink gets one
                        // handler per load.
                        if(pos.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd && pos.Parent is Hyperlink)
                        {
                            (pos.Parent as Hyperlink).RequestNavigate += new RequestNavigateEventHandler(OnHyperlinkRequestNavigate);
                        }
                    }
                }
            }
        }

        void OnLoaded(object sender, EventArgs e)
        {
            // Copies the height limit to the inner rich text box only when one was set.
            if(MaxHeight != 0)
                RichTextEditor.MaxHeight = MaxHeight;
            LoadContent();
                
        }

        void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's URI to the shell, which opens it with the default program.
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }
    }
}
