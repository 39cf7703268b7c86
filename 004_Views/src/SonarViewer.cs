/*
 * Map overlay visuals that redraw themselves on request, plus the non-visual helpers the viewer
 * uses around them. Each visual opens its own drawing context in Draw or Refresh and converts
 * longitude and latitude to canvas points through the MapProjector it is given; if a point cannot
 * be projected, the drawing is skipped. Providers report added, removed or changed visuals through
 * handler properties, and weak event managers pass these on so that listeners are not kept alive
 * by their sources. Separately, the scheduler runs enumerator tasks in time slices on each WPF
 * rendering frame, the undo manager keeps two action stacks, and the Direct3D renderer clears the
 * frame and hands its device to registered components.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LorroZo.Models;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.Core.Geo;
using GalteZo.UserSettings;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Views;

/// <summary>
/// Draws a 50 by 50 textured square at the layer's boat position, rotated by the layer's heading;
/// the layer is read again on every Draw, so the marker follows it only when Draw is called again.
/// </summary>
public sealed class BoatMarker : MercatorVisualBase
{
    /// <summary>
    /// These two transforms are created once per marker and mutated on each Draw rather than
    /// reallocated; the rotation turns the marker and the translation places it on the canvas.
    /// </summary>
    readonly RotateTransform BoatTransform;
    readonly TranslateTransform BoatPositionTransform;

    readonly static Brush BoatBrush;
    readonly static Pen BoatPen;
    readonly static PathGeometry BoatShape;

    readonly static Pen WheelPen;

    readonly static Brush WheelBrush;

    readonly static ImageBrush SharkTexture;
    readonly SidescanLayer Layer;

    /// <summary>
    /// All brushes, pens and geometry are frozen so they are immutable and can be shared by every
    /// marker instance without change notifications.
    /// </summary>
    static BoatMarker()
    {
        WheelPen = new Pen(Brushes.Gray, 1);
        WheelPen.LineJoin = PenLineJoin.Miter;
        WheelPen.Freeze();

        WheelBrush = new SolidColorBrush(Colors.Lime);
        WheelBrush.Opacity = 0.5;
        WheelBrush.Freeze();

        // Arrow dimensions in canvas units: the shaft is w wide and f long, and the head is h wide
        // and 50 deep. For example, with w = 10, h = 26 and f = 150, the shaft runs from y = 25 up
        // to y = -125 and the tip sits at y = -175.
        var w = 10.0;
        var h = 26.0;
        var f = 150.0;

        PathFigureCollection arrows = new PathFigureCollection();
        {
            PathFigure pf = new PathFigure(new Point(-w/2, 25),
                                           new[] {
                      new LineSegment(new Point(-w/2, 25 - f), true),
                      new LineSegment(new Point(-h/2, 25 - f), true),
                      new LineSegment(new Point(0, 25 - (50 + f)), true),
                      new LineSegment(new Point(h/2, 25 - f), true),
                      new LineSegment(new Point(w/2, 25 - f), true),
                      new LineSegment(new Point(w/2, 25), true),
                  },
                                           true);
            pf.IsClosed = true;
            arrows.Add(pf);
        }
        BoatShape = new PathGeometry(arrows);
        BoatShape.Freeze();

        SharkTexture = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        SharkTexture.Opacity = 1.0;
        SharkTexture.Freeze();

        BoatBrush = new SolidColorBrush(Colors.LightGreen);
        BoatBrush.Opacity = 0.7;
        BoatBrush.Freeze();

        BoatPen = new Pen(Brushes.DarkGreen, 2);
        BoatPen.LineJoin = PenLineJoin.Round;
        BoatPen.Freeze();
    }

    public BoatMarker(SidescanLayer layer)
    {
        this.Layer = layer;
        this.BoatPositionTransform = new TranslateTransform();
        BoatTransform = new RotateTransform();
    }

    public override void Draw(MapProjector p)
    {
        GPSCoordinate input = Layer.BoatPosition;

        // The angle is in degrees, and WPF rotates clockwise for positive angles; it is updated
        // even when the position is missing.
        BoatTransform.Angle = Layer.BoatHeading;

        // Without a position nothing new is rendered.
        if (input != null)
        {
            var tp = p.TransformToCanvas(input.Longitude, input.Latitude);
            // A projection that yields no point stops Draw before RenderOpen, so the visual's
            // content is only replaced once a valid point exists.
            if (tp == null)
                return;

            var dc = RenderOpen();
            BoatPositionTransform.X = tp.Value.X;
            BoatPositionTransform.Y = tp.Value.Y;
            // The translation is pushed first, so the rotation applies in the marker's local
            // frame: the square turns about its own centre and then moves to the projected point.
            dc.PushTransform(BoatPositionTransform);
            dc.PushTransform(BoatTransform);

            // The rectangle spans -25 to 25 on both axes, so it is centred on the origin that the
            // rotation pivots around.
            dc.DrawRectangle(SharkTexture, null, new Rect(new Point(-25, -25), new Size(50,50)));

            // One Pop for each of the two pushes; Close then commits the new content to the
            // visual.
            dc.Pop();
            dc.Pop();
            dc.Close();

        }
    }
}

/// <summary>
/// A rubber-band selection box on a sonar plot, stored as two plot-space corners and converted to
/// screen coordinates by the owning plot each time it is refreshed.
/// </summary>
public sealed class SelectionRectangle : LayerVisualBase
{
    readonly static Brush RectangleBrush;
    readonly static ImageBrush ImageBrush;
    readonly static Pen RectanglePen;

    Point StartPoint;
    Point StopPoint;

    public SelectionRectangle(SonarPlotBase plot, Point startPoint) : base(plot)
    {
        StartPoint = startPoint;
        // Start and end begin equal, so the first Refresh draws a zero-size box until SetEndPoint
        // moves the end.
        StopPoint = StartPoint;
    }

    static SelectionRectangle()
    {
        RectangleBrush = new SolidColorBrush(Colors.White);
        RectangleBrush.Opacity = 0.3;
        RectangleBrush.Freeze();
        var RectanglePenBrush = new SolidColorBrush(Colors.Gray);
        RectanglePenBrush.Opacity = 0.7;
        RectanglePenBrush.Freeze();

        RectanglePen = new Pen(RectanglePenBrush, 1.0);
        RectanglePen.DashStyle = DashStyles.Dash;
        RectanglePen.Freeze();

        ImageBrush = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        ImageBrush.Opacity = 0.3;
        ImageBrush.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(ImageBrush, CachingHint.Cache);
        ImageBrush.Freeze();
    }

    /// <summary>
    /// Only stores the point; the box is not redrawn until Refresh is called.
    /// </summary>
    public void SetEndPoint(Point p)
    {
        StopPoint = p;
    }

    public override void Refresh()
    {
        var dc = RenderOpen();
        // The X coordinate is truncated to an int before conversion. Rect built from two points
        // normalises them, so the box is correct whichever direction the drag goes.
        var r = new Rect(Owner.ToScreenPoint((int)StartPoint.X, StartPoint.Y).Value,
            Owner.ToScreenPoint((int)StopPoint.X, StopPoint.Y).Value);

        dc.DrawRectangle(RectangleBrush, RectanglePen, r);
        // The texture is drawn over the translucent fill, inside the same rectangle, with no
        // outline.
        dc.DrawRectangle(ImageBrush, null, r);
        dc.Close();
    }
}

/// <summary>
/// An exception type whose message is loaded from resource strings by a numeric id.
/// </summary>
public sealed class PlaceholderLayer : GraphicsException
{
    public PlaceholderLayer() : base(ResourceStringLoader.GetString(535838393))
    {
    }
}

/// <summary>
/// A dashed, translucent box covering a geographic extent, redrawn from the extent's current bounds
/// each time Draw runs.
/// </summary>
public sealed class ExtentVisual : GeographicItem
{
    readonly static Brush RectangleBrush;
    readonly static ImageBrush ImageBrush;
    readonly static Pen RectanglePen;

    static ExtentVisual()
    {
        RectangleBrush = new SolidColorBrush(Colors.DarkGray);
        RectangleBrush.Opacity = 0.2;
        RectangleBrush.Freeze();
        var RectanglePenBrush = new SolidColorBrush(Colors.Black);
        RectanglePenBrush.Opacity = 0.5;
        RectanglePenBrush.Freeze();

        RectanglePen = new Pen(RectanglePenBrush, 1.0);
        RectanglePen.DashStyle = DashStyles.Dash;
        RectanglePen.Freeze();

        ImageBrush = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        ImageBrush.Opacity = 0.1;
        ImageBrush.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(ImageBrush, CachingHint.Cache);
        ImageBrush.Freeze();
    }

    public ExtentVisual(GeographicExtent extent)
    {
        Extent(extent);
    }

    public override void Draw(MapProjector p)
    {
        // The top-left corner pairs minimum longitude with maximum latitude, because latitude
        // grows northward while canvas Y grows downward.
        var topLeft = p.TransformToCanvas(Extent().MinLongitude, Extent().MaxLatitude);
        var bottomRight = p.TransformToCanvas(Extent().MaxLongitude, Extent().MinLatitude);
        // Both corners must project; otherwise the previous drawing is left as it is.
        if (topLeft.HasValue && bottomRight.HasValue)
        {
            var dc = RenderOpen();
            var r = new Rect(topLeft.Value, bottomRight.Value);
            dc.DrawRectangle(RectangleBrush, RectanglePen, r);
            dc.DrawRectangle(ImageBrush, null, r);
            dc.Close();
        }
    }
}

/// <summary>
/// Estimates the bottom depth of one ping by sliding a window of sample sums along the ping and
/// picking the place where the sum rises most steeply.
/// </summary>
public sealed class BottomDetector : IDepthReader
{
    private double m_depth;

    public BottomDetector(double detectionDepth)
    {
        // A depth in metres that sets the window length, in samples, through the ping's own
        // depth-to-index conversion.
        m_depth = detectionDepth;
    }

    /// <summary>
    /// Returns the depth in meters of the returning ping 
    /// </summary>
    public double ReadDepth(ping_data pingData)
    {
        // Samples shallower than 1.5 m are never considered, so returns near the transducer cannot
        // be picked as the bottom.
        int minPingDepthIndex = pingData.index_for_depth_m(1.5);

        // The window length in samples; for example, if the configured depth maps to index 3, each
        // window covers 4 samples.
        var averageRange = 1 + pingData.index_for_depth_m(m_depth);

        // Entries below the start index stay zero and are never compared.
        var avgRangeBytes = new int[pingData.ping_bytes.Length];

        // Forward sweep
        for (var i = minPingDepthIndex; i < pingData.ping_bytes.Length; i++)
        {
            var avg = 0;
            var populationSize = 0;

            // Near the end of the ping the window is cut short by the array length, so the last
            // sums cover fewer samples and tend to fall. Each sum costs one pass over the window,
            // so the sweep takes samples times window length steps.
            for (var j = i; j < Math.Min(pingData.ping_bytes.Length, i+averageRange); j++)
            {
                avg += pingData.ping_bytes[j];
                populationSize++;
            }

            // The raw sum is stored, not an average; since all full windows have the same length,
            // comparing sums ranks them the same way.
            avgRangeBytes[i] = avg;
        }

        var maxIndex = -1;
        var maxDelta = int.MinValue;

        // With full windows, the difference between neighbouring sums equals the sample entering
        // the window minus the sample leaving it. For example, with window 2 and bytes
        // 0,0,10,50,50 the sums are 0,10,60,100,50 and the differences are 10,50,40,-50, so index
        // 1 wins.
        for (var i = minPingDepthIndex; i < avgRangeBytes.Length - 1; i++)
        {
            // A strict comparison keeps the first of equal rises, which is the shallowest
            // candidate.
            if (avgRangeBytes[i + 1] - avgRangeBytes[i] > maxDelta)
            {
                maxIndex = i;
                maxDelta = avgRangeBytes[i + 1] - avgRangeBytes[i];
            }
        }

        // If fewer than two samples lie at or past the start index, no comparison runs and -1 is
        // passed to the conversion.
        return pingData.depth_m_for_index(maxIndex);
    }
}

/// <summary>
/// Per-file settings kept in a serializable list keyed by lowercased file name, where a file
/// without an entry gets a clone of a shared template entry.
/// </summary>
public sealed class PerFileSettingsCollection
{
    List<PerFileSettings> _perFileSettings;

    public PerFileSettingsCollection()
    {
    }

    /// <summary>
    /// The list is created on first access, so a freshly deserialized or constructed collection
    /// never exposes null to callers or to XmlSerializer.
    /// </summary>
    [XmlArrayItem(typeof(PerFileSettings))]
    public List<PerFileSettings> FileSettings { get { if (_perFileSettings == null) _perFileSettings = new List<PerFileSettings>(); return _perFileSettings; } set => _perFileSettings = value; }

    /// <summary>
    /// Returns the entry used as the template for new files, adding a new entry to the list when
    /// the lookup finds none; later lookups find that entry.
    /// </summary>
    PerFileSettings GetDefaultSettings()
    {
        var theContainer = FileSettings.FirstOrDefault(i => i.FileName == "<Default Containing Folder>");
        if (theContainer == null)
        {
            theContainer = new PerFileSettings() { FileName = "<Default Containing Folder>" };
            FileSettings.Add(theContainer);
        }
        return theContainer;
    }

    public PerFileSettings GetFileSettings(string file)
    {
        // Names are compared and stored lowercased, so paths that differ only in letter case share
        // one entry.
        var item = FileSettings.FirstOrDefault(o => o.FileName == file.ToLower());
        if (item == null)
        {
            // The template is cloned, so changing one file's settings never alters the template or
            // other files. The new entry is added to the list, and later calls return this same
            // instance.
            item = GetDefaultSettings().Clone() as PerFileSettings;
            item.FileName = file.ToLower();
            FileSettings.Add(item);
        }

        return item;
    }
}

public sealed class StatusLayer : GraphicsException
{
    public StatusLayer() : base(ResourceStringLoader.GetString(535835416))
    {
    }
}

/// <summary>
/// Undo and redo history as two stacks of actions: new actions go onto the undo stack, and each
/// undo or redo moves one action from one stack to the other.
/// </summary>
public sealed class UndoRedoManager : ObservableBase
{
    Stack<IUndoAction> _undo;
    Stack<IUndoAction> _redo;

    public UndoRedoManager()
    {
    }

    public Stack<IUndoAction> UndoStack => _undo ?? (_undo = new Stack<IUndoAction>());
    public Stack<IUndoAction> RedoStack => _redo ?? (_redo = new Stack<IUndoAction>());

    /// <summary>
    /// Performs the action by calling its redo step.
    /// </summary>
    public void Execute(IUndoAction c)
    {
        c.redo();
        // Actions with no undo step still run, but they are not recorded and so cannot be undone.
        if (c.undo != null)
            this.UndoStack.Push(c);

        // Any new action empties the redo stack, since the undone branch of history no longer
        // follows from the current state.
        this.RedoStack.Clear();
    }

    /// <summary>
    /// Records an action that has already been done, so that it can be undone.
    /// </summary>
    public void Push(IUndoAction c)
    {
        this.UndoStack.Push(c);
        this.RedoStack.Clear();
    }

    /// <summary>
    /// Undoing with an empty stack does nothing. Otherwise the top action is reversed and becomes
    /// the first action to redo.
    /// </summary>
    public void Undo()
    {
        if (UndoStack.Count > 0)
        {
            var command = UndoStack.Pop();
            command.undo();
            RedoStack.Push(command);
        }
    }

    /// <summary>
    /// The mirror of Undo: the redone action goes back onto the undo stack, so it can be undone
    /// again.
    /// </summary>
    public void Redo()
    {
        if (RedoStack.Count > 0)
        {
            var command = RedoStack.Pop();
            command.redo();
            UndoStack.Push(command);
        }
    }

    /// <summary>
    /// These strings are the titles of the actions on top of the stacks; they are empty when a
    /// stack is empty.
    /// </summary>
    public string UndoString => UndoStack.Count > 0 ? UndoStack.Peek().title() : string.Empty;

    public string RedoString => RedoStack.Count > 0 ? RedoStack.Peek().title() : string.Empty;

    public bool CanUndo => UndoStack.Count > 0;

    public bool CanRedo => RedoStack.Count > 0;

    /// <summary>
    /// Builds two new menu items from the state at the moment of the call; headers, enabled flags
    /// and icon opacity are not bound, so the menu must be rebuilt after the stacks change.
    /// </summary>
    public IEnumerable<Object> CreateMenuItems()
    {
        var item = new List<Object>();

        item.Add(new MenuItem()
        {
            Header = CanUndo ? $"{StringResources.LocalizedText68()} {UndoString}" : StringResources.LocalizedText66(),
            Command = new RelayCommand(ExecuteUndo),
            IsEnabled = CanUndo,
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/GalteZo;component/Images/16/undo2_16x16.png")),
                Opacity = CanUndo ? 1.0 : 0.7,
                Height = 16,
                Width = 16
            }
        });

        item.Add(new MenuItem()
        {
            Header = CanRedo ? $"{StringResources.LocalizedText67()} {RedoString}" : StringResources.LocalizedText65(),
            Command = new RelayCommand(ExecuteRedo),
            IsEnabled = CanRedo,
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/GalteZo;component/Images/16/redo2_16x16.png")),
                Opacity = CanRedo ? 1.0 : 0.7,
                Height = 16,
                Width = 16
            }
        });


        return item;
    }

    void ExecuteUndo(object parameter)
    {
        Undo();
    }

    void ExecuteRedo(object parameter)
    {
        Redo();
    }
}

/// <summary>
/// Shows the recent-files list as a menu and loads a file through the supplied action when an item
/// is chosen, keeping the stored list and the displayed items in the same order.
/// </summary>
public sealed class RecentFilesMenu : ObservableBase
{
    RecentFileList _recentFileList;

    Action<string> loadFileAction;

    string _header;

    ObservableCollection<RecentFileItem> _recentFileDetails;

    RecentFileItem _rfc;

    public RecentFilesMenu(string header, RecentFileList items, Action<string> loadfileinworkspace)
    {
        this.Header = header;
        _recentFileList = items;
        this.loadFileAction = loadfileinworkspace;
        RecentFileDetails = new ObservableCollection<RecentFileItem>();

        // Only entries whose file or folder still exists are shown; missing ones stay in the
        // stored list but get no menu item.
        foreach (var file in items.RecentFiles)
        {
            if ((file.FileType == eFileType.Folder && Directory.Exists(file.FileName)) || 
                (file.FileType != eFileType.Folder && File.Exists(file.FileName)))
                RecentFileDetails.Add(new RecentFileItem(file));
        }
    }

    public RecentFileList FileList => _recentFileList;

    public string Header { get => _header; private set => _header = value; }
    public ObservableCollection<RecentFileItem> RecentFileDetails { get => _recentFileDetails; set => _recentFileDetails = value; }

    /// <summary>
    /// Acts as a trigger rather than a stored selection: setting an item loads it, and reading
    /// always gives null.
    /// </summary>
    public RecentFileItem SelectedFileDetails
    {
        // Because the getter returns null, the PropertyChanged raised by the setter makes bound
        // selectors clear their selection, so the same row can be clicked again.
        get => null;
        set
        {
            if (value != null)
            {
                // The item is remembered only while it loads, so choosing it again loads it again.
                if (value != this._rfc)
                {
                    _rfc = value;
                    loadFileAction(value.FilePath);
                    _rfc = null;
                }
            }

            // Raised even for a null value or a repeated item, so the cleared selection is always
            // pushed back to the view.
            RaisePropertyChanged("SelectedFileDetails");
        }
    }

    /// <summary>
    /// Removes the entry from the stored list by reference and the matching displayed item by
    /// case-insensitive path.
    /// </summary>
    void RemoveRecentFile(RecentFileDetails rfi)
    {
        _recentFileList.RecentFiles.Remove(rfi);
        var search = RecentFileDetails.FirstOrDefault(i => string.Equals(rfi.FileName, i.FilePath, StringComparison.CurrentCultureIgnoreCase));
        if (search != null)
            RecentFileDetails.Remove(search);
    }

    /// <summary>
    /// Moves a file to the front: any existing entry with the same name, ignoring case, is removed
    /// first, so a file appears only once.
    /// </summary>
    public void AddRecentFile(string fileName, eFileType type)
    {
        var rfiToRemove = _recentFileList.RecentFiles.FirstOrDefault(i => string.Equals(i.FileName, fileName, StringComparison.CurrentCultureIgnoreCase));
        if (rfiToRemove != null)
            RemoveRecentFile(rfiToRemove);

        RecentFileDetails rfi = new RecentFileDetails() { FileName = fileName, FileType = type };
        _recentFileList.RecentFiles.Insert(0, rfi);
        RecentFileDetails.Insert(0, new RecentFileItem(rfi));

        var items = new List<RecentFileDetails>();
        // Everything from index 25 on is trimmed, so the stored list keeps at most 25 entries; for
        // example, 26 entries after the insert lose the last one.
        for (int i = 25; i < _recentFileList.RecentFiles.Count; i++)
            items.Add(_recentFileList.RecentFiles[i]);

        // The excess entries are gathered first and removed afterwards, since removing inside the
        // index loop would shift later entries.
        foreach (var item in items)
            _recentFileList.RecentFiles.Remove(item);
    }
}

public static partial class CoroutineScheduler
{
    /// <summary>
    /// A task whose due time is more than this far in the past counts as starved and is rescheduled
    /// instead of being run repeatedly to catch up.
    /// </summary>
    private static readonly TimeSpan DefaultTimeSlice = TimeSpan.FromSeconds(1);
    private static readonly List<ScheduledTask> s_Tasks = new List<ScheduledTask>();
    private static readonly Stopwatch s_Timer = new Stopwatch();
    /// <summary>
    /// Working copy for one frame, reused between frames to avoid allocation; tasks are removed
    /// from it as they finish their turn.
    /// </summary>
    private static readonly List<ScheduledTask> s_CurrentTasks = new List<ScheduledTask>();
    /// <summary>
    /// The delegate is cached so that the same instance is added to and removed from
    /// CompositionTarget.Rendering. The lists are not locked, so Schedule and the frame callback
    /// must run on the same thread.
    /// </summary>
    private static readonly EventHandler OnRendering = ProcessTasks;

    /// <summary>
    /// Schedules execution of an enumerator until it signals that it is done.
    /// </summary>
    /// <param name="task">The task for background execution.</param>
    /// <param name="timeSlice">The general amount of time until control is given back to the UI thread.</param>
    public static void Schedule(IEnumerator<bool> task, TimeSpan timeSlice)
    {
        Schedule(task, timeSlice, null);
    }

    /// <summary>
    /// Schedules execution of an enumerator until it signals that it is done.
    /// </summary>
    /// <param name="task">The task for background execution.</param>
    /// <param name="timeSlice">The general amount of time until control is given back to the UI thread.</param>
    /// <param name="doOnCompleted">A delegate that is being called when the task is done.</param>
    public static void Schedule(IEnumerator<bool> task, TimeSpan timeSlice, Action doOnCompleted)
    {
        if (task == null)
        {
            throw new ArgumentNullException("task");
        }
        if (timeSlice <= TimeSpan.Zero)
        {
            throw new ArgumentException("Time slice must be positive.");
        }

        // The first step runs one slice after scheduling, not at once.
        var t = new ScheduledTask
        {
            enumerator = task,
            interval = timeSlice,
            nextTime = s_Timer.Elapsed + timeSlice,
            completion = doOnCompleted
        };
        s_Tasks.Add(t);

        // Only the first pending task starts the timer and hooks the per-frame callback; later
        // tasks join the running loop. A Stopwatch resumes when restarted, so stored due times
        // stay comparable with Elapsed.
        if (s_Tasks.Count == 1)
        {
            // First task has been added -start background execution.
            s_Timer.Start();
            CompositionTarget.Rendering += OnRendering;
        }
    }

    /// <summary>
    /// Runs once per WPF rendering frame. Each due task advances one step by calling MoveNext, and
    /// the value it yields is not read; the loop repeats until every task is either finished, not
    /// yet due, or rescheduled for later.
    /// </summary>
    static void ProcessTasks(object sender, EventArgs e)
    {
        TimeSpan now = s_Timer.Elapsed;
        // The cut-off for starvation: tasks due before this moment are more than one default slice
        // late.
        TimeSpan recentlyServed = now - DefaultTimeSlice;

        // Copy all tasks to the current list
        s_CurrentTasks.Clear();
        // Works on a copy, so tasks scheduled during this frame wait until the next one.
        s_CurrentTasks.AddRange(s_Tasks);

        while (s_CurrentTasks.Count > 0)
        {
            // Sorting by due time is what lets the first future task end the pass for all the
            // tasks after it. The list is re-sorted on every outer pass because due times change.
            if (s_CurrentTasks.Count > 1)
                s_CurrentTasks.Sort(); // Sort by the time each task is due.

            // How far the earliest task is behind its schedule.
            TimeSpan lag = now - s_CurrentTasks[0].nextTime;

            int i = 0;
            while (i < s_CurrentTasks.Count)
            {
                ScheduledTask task = s_CurrentTasks[i];

                IEnumerator<bool> taskEnumerator = task.enumerator;
                TimeSpan due = task.nextTime;

                // Because the list is sorted, this task and all the tasks after it are in the
                // future and are dropped from this frame's pass.
                if (due > now)
                {
                    // This and the remaining tasks are up in the future.
                    for (int j = i; j < s_CurrentTasks.Count; ++j)
                    {
                        s_CurrentTasks[j].OnCompleted();
                    }
                    s_CurrentTasks.RemoveRange(i, s_CurrentTasks.Count - i);
                    break;
                }
                // Returning false from MoveNext is the only way a task ends; it is disposed and
                // removed from both lists.
                if (!taskEnumerator.MoveNext())
                {
                    // Process is complete, remove processor from tasks.
                    taskEnumerator.Dispose();
                    s_CurrentTasks.RemoveAt(i);
                    s_Tasks.Remove(task);
                    task.OnCompleted();

                    // No more processes to run - disable background execution.
                    if (s_Tasks.Count == 0)
                    {
                        // With no tasks left, the timer stops and the frame hook is removed, so
                        // idle periods cost nothing per frame.
                        s_Timer.Stop();
                        CompositionTarget.Rendering -= OnRendering;
                        return;
                    }
                }
                else
                {
                    task.started = true;

                    // A starved task gets one step per frame and is then pushed back by the lag of
                    // the earliest task. For example, at now = 5 s a task due at 3.5 s with a 0.1
                    // s interval and a lag of 1.5 s is next due at 5.1 s.
                    if (due < recentlyServed)
                    {
                        s_CurrentTasks.RemoveAt(i);
                        task.OnCompleted();
                        task.nextTime = due + task.interval + lag;
                    }
                    else
                    {
                        // A task that is only slightly late stays in the pass and runs again while
                        // still due, catching up. For example, at a 10 ms interval and 30 ms late,
                        // it runs 4 times before its due time passes now.
                        task.nextTime = due + task.interval;
                        i++; // Indicate that we did not remove an item.
                    }
                }
            }
        }
    }

    /// <summary>
    /// Internal task data.
    /// </summary>
    private sealed partial class ScheduledTask : IComparable<ScheduledTask>
    {
        /// <summary>
        /// Task.
        /// </summary>
        internal IEnumerator<bool> enumerator;
        /// <summary>
        /// Time when it should receive the processor next.
        /// </summary>
        internal TimeSpan nextTime;
        /// <summary>
        /// Time slice it requires.
        /// </summary>
        internal TimeSpan interval;
        /// <summary>
        /// The action to invoke when the task is completed. 
        /// </summary>
        internal Action completion;

        /// <summary>
        /// Set once a task has completed at least one step.
        /// </summary>
        internal bool started;

        /// <summary>
        /// Runs the task's completion action, if it has one.
        /// </summary>
        internal void OnCompleted()
        {
            completion?.Invoke();
        }

        /// <summary>
        /// Compares tasks, giving preference to the one that is due first.
        /// </summary>
        /// <param name="other">Another task.</param>
        /// <returns>Less than zero if it is the better task.</returns>
        public int CompareTo(ScheduledTask other)
        {
            // Tasks due earlier sort first; List.Sort is not stable, so tasks with equal due times
            // may run in either order.
            return nextTime.CompareTo(other.nextTime);
        }
    }
}

/// <summary>
/// Keeps one visual per waypoint in step with the view model's waypoint collection, and passes on
/// extent and item changes through weak subscriptions so the view model does not keep the layer
/// alive.
/// </summary>
internal sealed class WaypointLayer : AssetLayerBase
{
    WaypointLayer2 _waypoints;

    /// <summary>
    /// Weak event managers hold their listeners only weakly, so each forwarder is stored in a field
    /// to keep it alive for as long as the layer lives.
    /// </summary>
    readonly WeakEventForwarder<PropertyChangedEventArgs> weaksubscription;
    readonly WeakEventForwarder<EventArgs> _wChanged;
    readonly WeakEventForwarder<NotifyCollectionChangedEventArgs> _wcol;
    readonly WeakEventForwarder<ValueChangedEventArgs> _wAssetChanged;

    public WaypointLayer(WaypointLayer2 viewModel)
    {
        this.WaypointViewModel = viewModel;

        weaksubscription = new WeakEventForwarder<PropertyChangedEventArgs>(onWaypointViewModelPropertyChanged);
        PropertyChangedEventManager.AddListener(this.WaypointViewModel, weaksubscription, string.Empty);

        _wChanged = new WeakEventForwarder<EventArgs>(onWaypointsReset);
        CollectionEventHelper<WaypointViewModel>.AddListener(WaypointViewModel.Waypoints, _wChanged);

        _wcol = new WeakEventForwarder<NotifyCollectionChangedEventArgs>(onWaypointViewModelWaypointsChanged);
        CollectionChangedEventManager.AddListener(WaypointViewModel.Waypoints, _wcol);

        _wAssetChanged = new WeakEventForwarder<ValueChangedEventArgs>(onWaypointViewModelAssetChanged);
        WeakCollectionEventManager<WaypointViewModel>.AddListener(WaypointViewModel.Waypoints, _wAssetChanged);

        // Visuals for waypoints that already exist are created once, after all subscriptions are
        // in place.
        onWaypointsChanged();
    }

    public WaypointLayer2 WaypointViewModel { get => _waypoints; private set => _waypoints = value; }

    void onWaypointsChanged()
    {
        foreach (WaypointViewModel item in WaypointViewModel.Waypoints)
            ChangeCenter(new WaypointVisual(item));
    }

    /// <summary>
    /// The extent comes straight from the model, so it is never cached here.
    /// </summary>
    public override GeographicExtent Extent => WaypointViewModel.Model.Extent;


    void onWaypointViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The view model's Extent change is raised again under the same name, so anything bound to
        // the layer's extent refreshes.
        if (e.PropertyName == "Extent")
        {
            RaisePropertyChanged("Extent");
            return;
        }
        // The display options are passed on as well, so the map draws the pins again at once.
        if (e.PropertyName == "ShowWaypoints" || e.PropertyName == "ShowLabels" || e.PropertyName == "PinSize")
            RaisePropertyChanged(e.PropertyName);
    }

    void onWaypointsReset(object sender, EventArgs e)
    {
        // A reset drops every visual.
        VisualAssets.Clear();
    }

    void onWaypointViewModelWaypointsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removed waypoints are matched to their visuals by reference to the model.
        if (e.OldItems != null)
            foreach (WaypointViewModel w in e.OldItems)
            {
                var search = VisualAssets.FirstOrDefault(i => i.Model == w);
                if (search != null)
                    RemoveVisualAsset(search);
            }

        // A replace carries both old and new items, so it is handled by this removal and the
        // following add.
        if (e.NewItems != null)
            foreach (WaypointViewModel item in e.NewItems)
                ChangeCenter(new WaypointVisual(item));
    }

    void onWaypointViewModelAssetChanged(object sender, ValueChangedEventArgs e)
    {
        // The visual is found by comparing each model with the changed item; changes from waypoints
        // without a visual, or with no subscriber, are ignored.
        var search = VisualAssets.FirstOrDefault(i => i.Model == e.GetValue());
        if (search != null && VisualAssetCollectionAssetChanged != null)
            VisualAssetCollectionAssetChanged(this, search);
    }

}

/// <summary>
/// Reports whether the best available graphics adapter reaches a given Direct3D feature level.
/// </summary>
public sealed class GraphicsCapabilities
{
    public GraphicsCapabilities()
    {
    }

    public static bool SupportsFeatureLevel(SharpDX.Direct3D.FeatureLevel featureLevel)
    {
        using (var disposables = new DisposableBag())
        {
            // The bag disposes whatever the adapter lookup registered in it when the using block
            // ends, including on the early return.
            SharpDX.DXGI.Adapter adapter = AdapterSource.GetBestAdapter(disposables);
            // Feature levels are ordered numerically, so >= accepts the requested level or any
            // higher one; no adapter means false.
            if (adapter != null && SharpDX.Direct3D11.Device.GetSupportedFeatureLevel(adapter) >= featureLevel)
                return true;
        }
        return false;
    }
}

internal static class PointExtensions
{
    /// <summary>
    /// Straight-line Euclidean distance; for example, (0,0) to (3,4) gives 5.
    /// </summary>
    public static double DistanceTo(this Point p, Point other)
    {
        double dx = p.X - other.X;
        double dy = p.Y - other.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }
}

public sealed partial class ExtentVisualProvider : ObservableBase, IVisualComponentNotifier, IGeoVisualLayer, INotifyPropertyChanged
{
    /// <summary>
    /// Holds at most one extent box: _boundary exists exactly when _extent is set, and changes to
    /// it are reported through the two handler properties.
    /// </summary>
    ExtentLayerOptions options;
    GeographicExtent _extent;
    GeographicItem _boundary;
    public ExtentVisualProvider(ExtentLayerOptions options)
    {
        this.options = options;
    }

    public bool ExtentProvider => false;

    /// <summary>
    /// When a box exists, it is replaced by a new visual for the same extent, which is reported as
    /// added with nothing removed.
    /// </summary>
    public void ClearVisualComponents()
    {
        if (_boundary != null && _extent != null)
        {
            _boundary = new ExtentVisual(_extent);
            if (VisualComponentsChangedEvent != null)
                VisualComponentsChangedEvent(this, new ComponentInfo(_boundary, null));
        }
    }

    /// <summary>
    /// The count is either 0 or 1.
    /// </summary>
    public int VisualComponentCount => (_boundary != null ? 1 : 0);


    /// <summary>
    /// Only index 0 is valid, and it returns null when there is no box.
    /// </summary>
    public MercatorVisualBase GetVisualComponent(int index)
    {
        if (index == 0)
            return _boundary;

        throw new Exception("Index is Out of Range");
    }

    /// <summary>
    /// The setter handles three transitions: setting an extent for the first time adds a box,
    /// clearing it removes the box, and changing it moves the existing box. Setting null when
    /// nothing is set does nothing.
    /// </summary>
    public GeographicExtent Extent
    {
        get
        {
            return _extent;
        }
        set
        {
            // The removal is reported before the fields are cleared, so listeners still get the
            // old visual.
            if (value == null && _extent != null)
            {
                var evntItems = new List<MercatorVisualBase>();
                evntItems.Add(_boundary);

                VisualComponentsChangedEvent?.Invoke(this, new ComponentInfo(null, evntItems));

                _boundary = null;
                _extent = null;
            }
            else if (value != null && this._extent == null)
            {
                // The new visual is created from the stored extent and reported as the only added
                // component.
                this._extent = value;
                _boundary = new ExtentVisual(_extent);

                var evntItems = new List<MercatorVisualBase>();
                evntItems.Add(_boundary);

                VisualComponentsChangedEvent?.Invoke(this, new ComponentInfo(evntItems, null));
            }
            else if (_extent != null)
            {
                // The same visual is kept and its extent is updated in place, so listeners see an
                // item change rather than a remove and an add.
                this._extent = value;
                _boundary.Extent(value);

                VisualComponentItemChangedEvent?.Invoke(this, new AssetsChangedEventArgs(_boundary));
            }
        }
    }

    ItemChangedHandler _visualComponentChangedEventHandler;
    ComponentsChangedHandler _visualComponentsChangedEvent;

    public ItemChangedHandler VisualComponentItemChangedEvent { get => _visualComponentChangedEventHandler; set => _visualComponentChangedEventHandler = value; }
    public ComponentsChangedHandler VisualComponentsChangedEvent { get => _visualComponentsChangedEvent; set => _visualComponentsChangedEvent = value; }
}

/// <summary>
/// Weak event manager for the components-changed event of visual component notifiers, so
/// subscribing does not keep listeners alive through the source.
/// </summary>
internal sealed class ComponentsChangedWeakManager : WeakEventManager
{
    public ComponentsChangedWeakManager()
    {
    }

    /// <summary>
    /// One manager is shared per type, created on first use and stored through the base class
    /// registry.
    /// </summary>
    static ComponentsChangedWeakManager GetManager()
    {
        Type managerType = typeof(ComponentsChangedWeakManager);
        var manager = GetCurrentManager(managerType) as ComponentsChangedWeakManager;
        if (manager == null)
        {
            manager = new ComponentsChangedWeakManager();
            SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    public static void AddListener(IVisualComponentNotifier source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(IVisualComponentNotifier source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The base class calls this when a source gets its first listener and StopListening when it
    /// loses its last, so each source is hooked at most once.
    /// </summary>
    protected override void StartListening(object source)
    {
        var notifier = (IVisualComponentNotifier)source;
        notifier.VisualComponentsChangedEvent += OnComponentsChanged;
    }

    protected override void StopListening(object source)
    {
        var notifier = (IVisualComponentNotifier)source;
        notifier.VisualComponentsChangedEvent -= OnComponentsChanged;
    }

    /// <summary>
    /// Passes the event to every listener of this source that is still alive.
    /// </summary>
    void OnComponentsChanged(object sender, EventArgs e)
    {
        DeliverEvent(sender, e);
    }
}

/// <summary>
/// A Direct3D surface that clears each frame to transparent and lets a list of device resources set
/// themselves up against the target's device.
/// </summary>
public sealed class DirectXComponentRenderer : RenderSurfaceBase<D3DRenderTarget>
{
    List<IDeviceResource> _components;

    public DirectXComponentRenderer()
    {
    }

    List<IDeviceResource> GetComponents()
    {
        if (_components == null)
            _components = new List<IDeviceResource>();
        return _components;
    }

    /// <summary>
    /// The component is set up at once with the current device, so the target must already exist
    /// when this is called.
    /// </summary>
    internal void AddComponent(IDeviceResource component)
    {
        GetComponents().Add(component);
        component.Initialize(GetTarget().Device);
    }

    /// <summary>
    /// When handlers are attached, every known component is set up again with the device.
    /// </summary>
    protected override void AttachHandlers()
    {
        foreach (var component in GetComponents())
            component.Initialize(GetTarget().Device);
    }

    public override void OnFrameRendered(FrameEventArgs args)
    {
        // Clearing to transparent lets whatever lies beneath the surface show through before
        // components run, in the order they were added.
        GetTarget().Device.ImmediateContext.ClearRenderTargetView(GetTarget().RenderTargetView, (SharpDX.Color4)SharpDX.Color.Transparent);
        foreach (var component in GetComponents())
            component.Render();
    }

    /// <summary>
    /// Components are released in reverse order of addition.
    /// </summary>
    protected override void DetachHandlers()
    {
        for (int i = GetComponents().Count - 1; i >= 0; i--)
            GetComponents()[i].Release();
    }
}
