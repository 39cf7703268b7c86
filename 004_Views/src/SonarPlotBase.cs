/*
 * A WPF element that draws sonar data through layer visuals and keeps four dependency properties
 * (Position, LowerLimit, UpperLimit, HorizontalScale) in step with a channel view model and its
 * time axis. Both view models come from DataContext. Keyboard, wheel, mouse-drag and touch input
 * change the time axis Position and the view model's VerticalPosition, limits and scale, pausing
 * playback while scrolling. The view models' change events flow back into the dependency
 * properties, whose callbacks invalidate the element, and OnRender then refreshes every layer.
 * Screen-to-data conversions are abstract, and most handlers assume a view model and time axis are
 * already set.
 */
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Views;

public abstract partial class SonarPlotBase
	: FrameworkElement
{

	/// <summary>
	/// Position is mirrored both ways with the time axis. The callback writes it to the time axis,
	/// and the time axis's change event writes it back through the CLR setter. While ZoomToRect
	/// animates this property, the callback also fires on every frame and pushes each interpolated
	/// value to the time axis.
	/// </summary>
	public static DependencyProperty PositionProperty = DependencyProperty.Register("Position",
	typeof(double), typeof(SonarPlotBase),
	new UIPropertyMetadata(
		0.0, new PropertyChangedCallback(OnPositionChanged)));

	public static DependencyProperty LowerLimitProperty = DependencyProperty.Register("LowerLimit",
	typeof(double), typeof(SonarPlotBase),
	new UIPropertyMetadata(
		0.0, new PropertyChangedCallback(OnLimitChanged)));

	public static DependencyProperty UpperLimitProperty = DependencyProperty.Register("UpperLimit",
	   typeof(double), typeof(SonarPlotBase),
	   new UIPropertyMetadata(
		   0.0, new PropertyChangedCallback(OnLimitChanged)));

	/// <summary>
	/// Uses the same callback as the limits, so a scale change only triggers a redraw.
	/// </summary>
	public static DependencyProperty HorizontalScaleProperty = DependencyProperty.Register("HorizontalScale",
	   typeof(double), typeof(SonarPlotBase),
	   new UIPropertyMetadata(
		   0.0, new PropertyChangedCallback(OnHorizontalScaleChanged)));

	/// <summary>
	/// Holds the layers as real visual children so WPF parents and renders them; OnLayersChanged
	/// keeps it in step with GetLayers().
	/// </summary>
	protected VisualCollection visualChildren;
	private SonarChannelViewModel _viewModel;
	private SonarViewModel _timeAxis;
	/// <summary>
	/// Registered through PropertyChangedEventManager, a WPF weak-event manager, so the
	/// TrackWorkspace.Instance singleton holds this listener weakly rather than the control
	/// strongly.
	/// </summary>
	private readonly WeakEventForwarder<PropertyChangedEventArgs> _workspaceListener;
	private readonly WeakEventForwarder<EventArgs> _weakSettingsListener;
	private DoubleTapDetector _doubleTap;
	private TouchHoldGesture _touchHold;
	private AxisRenderBase _axis;
	private LayerVisualBase _imageLayer;
	private ObservableCollection<LayerVisualBase> _layers;
	/// <summary>
	/// Drag anchor in data coordinates (time, value) for middle-button or Move-mode panning; a
	/// value here means a pan is in progress.
	/// </summary>
	private Point? _lastDragPoint;
	protected MouseDragTracker panGesture;
	/// <summary>
	/// Selection layer shown during a Zoom-mode drag; it is created together with _beginDrag, its
	/// fixed corner in data coordinates.
	/// </summary>
	private SelectionRectangle _zoomSelection;
	private Point? _beginDrag;

	/// <summary>
	/// Starts at -1000 so that a first Position of 0 still differs from it and gets written.
	/// </summary>
	private double _lastPosition = -1000;
	/// <summary>
	/// Wheel zoom factor per notch: scrolling down multiplies the visible width and height by 1.2,
	/// scrolling up multiplies them by 1/1.2 ≈ 0.833.
	/// </summary>
	private double _wheelZoomFactor = 1.2;

	public SonarPlotBase()
	{
		visualChildren = new VisualCollection(this);
		DataContextChanged += OnDataContextChanged;
		GetLayers().CollectionChanged += OnLayersChanged;
		MouseMove += HandleMouseMove;
		MouseLeftButtonDown += HandleLeftButtonDown;
		MouseRightButtonDown += HandleRightButtonDown;
		MouseLeftButtonUp += HandleLeftButtonUp;
		MouseWheel += OnMouseWheel;
		// Registered with handledEventsToo = true, so middle-button drags still start and end even
		// if another handler already marked the event handled.
		AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMiddleMouseButtonDown), true);
		AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnMouseMiddleButtonUp), true);
		// The plot takes the keyboard focus, so that HandleKeyboard receives keys.
		Focusable = true;
		KeyDown += HandleKeyboard;
		_workspaceListener = new WeakEventForwarder<PropertyChangedEventArgs>(OnWorkspacePropertyChanged);
		PropertyChangedEventManager.AddListener(TrackWorkspace.Instance, _workspaceListener, string.Empty);
		// Without this, WPF raises none of the Manipulation events wired below.
		IsManipulationEnabled = true;
		_touchHold = new TouchHoldGesture(this);
		_touchHold.AddHoldHandler(OnTouchHold);
		TouchDown += OnTouchDown;
		ManipulationStarting += OnManipulationStarting;
		ManipulationDelta += HandleManipulationDelta;
		ManipulationInertiaStarting += OnManipulationInertiaStarting;
		ManipulationCompleted += OnManipulationCompleted;
		_doubleTap = new DoubleTapDetector(this);
		_doubleTap.AddTappedHandler(HandleAutoFit);
		_weakSettingsListener = new WeakEventForwarder<EventArgs>(OnDisplaySettingsChanged);
		DisplaySettingsChangedManager.AddListener(_weakSettingsListener);
	}

	public SonarChannelViewModel GetViewModel()
	{
		return _viewModel;
	}

	public void SetViewModel(SonarChannelViewModel viewModel)
	{
		_viewModel = viewModel;
	}

	public SonarViewModel GetTimeAxis()
	{
		return _timeAxis;
	}

	public void SetTimeAxis(SonarViewModel timeAxis)
	{
		_timeAxis = timeAxis;
	}

	public double Position
	{
		get { return (double)GetValue(PositionProperty); }
		set
		{
			// Compares against the last value written rather than the current one. When the time
			// axis echoes back the value this control just pushed, the setter therefore returns
			// without calling SetValue, which ends the loop.
			if (value != _lastPosition)
			{
				_lastPosition = value;
				SetValue(PositionProperty, value);
			}
		}
	}

	private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var sender = d as SonarPlotBase;
		if (sender != null) sender.OnPositionChanged();
	}

	public double LowerLimit
	{
		get { return (double)GetValue(LowerLimitProperty); }
		set { SetValue(LowerLimitProperty, value); }
	}

	private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var sender = d as SonarPlotBase;
		if (sender != null) sender.OnLimitChanged();
	}

	public double UpperLimit
	{
		get { return (double)GetValue(UpperLimitProperty); }
		set { SetValue(UpperLimitProperty, value); }
	}

	private static void OnHorizontalScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var sender = d as SonarPlotBase;
		if (sender != null) sender.OnLimitChanged();
	}

	public double HorizontalScale
	{
		get { return (double)GetValue(HorizontalScaleProperty); }
		set
		{
			if (value == HorizontalScale) return;
			SetValue(HorizontalScaleProperty, value);
		}
	}

	/// <summary>
	/// Forwards the new position to the time axis, then redraws. The time axis's own Position
	/// notification comes back through HandleTimeAxisChanged and stops at the setter check.
	/// </summary>
	private void OnPositionChanged()
	{
		if (GetTimeAxis() != null)
		{
			GetTimeAxis().Position = Position;
		}

		InvalidateVisual();
	}

	private void OnLimitChanged()
	{
		InvalidateVisual();
	}

	/// <summary>
	/// Visible time span taken from the view model, or 0 when there is none.
	/// </summary>
	public double Width_ms
	{
		get
		{
			if (GetViewModel() != null) return GetViewModel().Width_ms;
			return 0;
		}
	}


	/// <summary>
	/// Zooms and scrolls the plot with the keyboard.
	/// </summary>
	private void HandleKeyboard(object sender, KeyboardEventArgs e)
	{
		// Zooming and panning can both happen in one key press. Ctrl triples both steps: the zoom
		// factor becomes 1.75 instead of 1.25, and the pan becomes 45 instead of 15 units. The
		// zoom centre is Position - Width_ms/2, which the zoom code treats as the middle of the
		// visible span, and the middle of the vertical range. For example, "+" calls ZoomAt(0.8),
		// shrinking a 1000 ms span to 800 ms around that centre.
		double verticalStep, horizontalStep;
		int stepSize = 1;
		if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
		{
			stepSize = 3;
		}
		// Zoom with +/- keys
		var smallZoomSize = 1 + 0.25 * stepSize;
		if (e.KeyboardDevice.IsKeyDown(Key.Add) || e.KeyboardDevice.IsKeyDown(Key.OemPlus))
		{
			ZoomAt(1 / smallZoomSize, new Point(GetTimeAxis().Position - GetViewModel().Width_ms / 2, GetViewModel().UpperLimit + GetViewModel().Height / 2));
		}
		else if (e.KeyboardDevice.IsKeyDown(Key.Subtract) || e.KeyboardDevice.IsKeyDown(Key.OemMinus))
		{
			ZoomAt(smallZoomSize, new Point(GetTimeAxis().Position - GetViewModel().Width_ms / 2, GetViewModel().UpperLimit + GetViewModel().Height / 2));
		}
		verticalStep = horizontalStep = 0;
		// Pan distance is panStep multiples of TimePerPixel(Width_ms) horizontally and of
		// HeightToValue(Height) vertically; Up and Left give negative steps.
		var panStep = 15 * stepSize;
		if (e.KeyboardDevice.IsKeyDown(Key.Left))
		{
			horizontalStep = TimePerPixel(GetViewModel().Width_ms) * -panStep;
		}
		else if (e.KeyboardDevice.IsKeyDown(Key.Right))
		{
			horizontalStep = TimePerPixel(GetViewModel().Width_ms) * panStep;
		}
		if (e.KeyboardDevice.IsKeyDown(Key.Up))
		{
			verticalStep = HeightToValue(GetViewModel().Height) * -panStep;
		}
		else if (e.KeyboardDevice.IsKeyDown(Key.Down))
		{
			verticalStep = HeightToValue(GetViewModel().Height) * panStep;
		}

		// Runs for every key, even one that changed nothing, and every key is marked handled, so
		// KeyDown does not travel further from this element.
		GetTimeAxis().PausePlaybackForScroll();
		if (verticalStep != 0)
		{
			GetViewModel().VerticalPosition += verticalStep;
		}

		GetTimeAxis().Position += horizontalStep;

		GetTimeAxis().ResumePlaybackAfterScroll();

		e.Handled = true;
	}

	protected void HandleAutoFit(object sender, EventArgs e)
	{
		GetViewModel().AutoFit = true;
	}

	private void OnDisplaySettingsChanged(object sender, EventArgs e)
	{
		InvalidateVisual();
	}

	private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
	{
		// Touch allows panning on both axes and pinch zoom, measured relative to this element. The
		// mouse cursor is hidden until the manipulation completes.
		e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
		e.ManipulationContainer = this;
		Mouse.OverrideCursor = Cursors.None;
	}

	private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
	{
		Mouse.OverrideCursor = null;
	}

	/// <summary>
	/// DesiredDeceleration is in WPF's unit of device-independent pixels per millisecond squared;
	/// larger values stop a flick sooner.
	/// </summary>
	private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
	{
		// inertia events come after touch-up.
		// Decrease the velocity of the manipulation over time.
		e.TranslationBehavior = new InertiaTranslationBehavior
		{
			InitialVelocity = e.InitialVelocities.LinearVelocity,
			DesiredDeceleration = 0.00192
		};

		e.Handled = true;
	}

	/// <summary>
	/// Only the X component of the pinch scale is used. A spread with s = 1.25 calls ZoomAt(0.8)
	/// around the data point under the fingers, narrowing the span. Translation converts pixels to
	/// data units: a 1000 ms span over 500 px makes a 50 px drag move 100 ms. Both values are
	/// subtracted so the content follows the finger. During inertia, reaching MinTimePosition or
	/// MaxTimePosition reports boundary feedback so the window can show the limit.
	/// </summary>
	protected virtual void HandleManipulationDelta(object sender, ManipulationDeltaEventArgs e)
	{
		// To zoom on the screen, apply some scale to it.

		if (e.DeltaManipulation.Scale.X != 1)
		{
			ZoomAt(1 / e.DeltaManipulation.Scale.X, new Point(PointToTime(e.ManipulationOrigin), PointToValue(e.ManipulationOrigin)));
		}

		// To pan around the screen, use the cursor delta to move the plot.
		if (e.DeltaManipulation.Translation.Length != 0)
		{
			double delta_ms = e.DeltaManipulation.Translation.X * (GetViewModel().Width_ms / RenderSize.Width);
			double delta_height = e.DeltaManipulation.Translation.Y * (GetViewModel().Height / RenderSize.Height);

			GetViewModel().VerticalPosition -= delta_height;

			GetTimeAxis().Position -= delta_ms;
		}

		e.Handled = true;

		if (e.IsInertial)
		{
			// If the position has reached the maximum or the minimum,
			// report this as a boundary feedback.
			if (Position >= GetTimeAxis().MaxTimePosition || Position <= GetTimeAxis().MinTimePosition)
			{
				// Report boundary
				e.ReportBoundaryFeedback(e.DeltaManipulation);
			}
		}
	}

	/// <summary>
	/// Runs on each DataContext change. The previous view model's handlers and image layer are
	/// removed first. A context that is not a SonarChannelViewModel clears the view model and
	/// stops there. Otherwise the control takes the time axis from it, hands itself
	/// and its size to the view model, and subscribes to both change events. It then copies the
	/// current values, because the events only report later changes. Finally it adds the image
	/// layer and then the axis; the axis is added later, so it sits higher in the child order and
	/// is drawn on top.
	/// </summary>
	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// Update the view model if the data context has changed
		if (GetViewModel() != null)
		{
			GetViewModel().PropertyChanged -= HandleViewModelChanged;
			GetTimeAxis().PropertyChanged -= HandleTimeAxisChanged;
			GetLayers().Remove(_imageLayer);
		}

		SetViewModel(DataContext as SonarChannelViewModel);
		if (GetViewModel() == null)
		{
			return;
		}

		SetTimeAxis(GetViewModel().SonarViewerViewModel);
		UpdateCursor();

		GetViewModel().AttachVisual(this);
		GetViewModel().RenderSize = RenderSize;

		GetViewModel().PropertyChanged += HandleViewModelChanged;
		GetTimeAxis().PropertyChanged += HandleTimeAxisChanged;

		LowerLimit = GetViewModel().LowerLimit;
		UpperLimit = GetViewModel().UpperLimit;
		Position = GetTimeAxis().Position;
		HorizontalScale = GetViewModel().HorizontalScale;

		// A multichannel view model gets a MultichannelDepthLayer; any other channel gets a single
		// SonarImageLayer.
		if (GetViewModel().Channel == eSonarChannel.multichannel)
		{
			GetLayers().Add(_imageLayer = new MultichannelDepthLayer(this, GetViewModel()));
		}
		else
		{
			GetLayers().Add(_imageLayer = new SonarImageLayer(this, GetViewModel()));
		}

		ShowAxis();
	}



	private void OnRendererSignal(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Registered for all workspace properties (empty name), but only "CurrentLog_Changed"
	/// refreshes the cursor.
	/// </summary>
	private void OnWorkspacePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Update the cursor when the mouse mode has changed.
		if (e.PropertyName == "CurrentLog_Changed")
		{
			UpdateCursor();
		}
	}

	protected virtual void HandleTimeAxisChanged(object sender, PropertyChangedEventArgs e)
	{
		// Follow the position of the time axis.
		if (e.PropertyName == "Position")
		{
			Position = GetTimeAxis().Position;
		}
	}

	/// <summary>
	/// Limits and scale are copied into the dependency properties, whose callbacks redraw. Display
	/// toggles only need a redraw.
	/// </summary>
	protected virtual void HandleViewModelChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "UpperLimit")
		{
			UpperLimit = GetViewModel().UpperLimit;
		}
		else if (e.PropertyName == "LowerLimit")
		{
			LowerLimit = GetViewModel().LowerLimit;
		}

		// Force the sonarViewer to redraw.
		else if (e.PropertyName == "DisplayNum" || e.PropertyName == "DisplayAngle" 
			|| e.PropertyName == "DisplayAngle2" || e.PropertyName == "DisplayImageInfo"
			|| e.PropertyName == "MonochromeBrightness" || e.PropertyName == "AssetTrigger")
		{
			InvalidateVisual();
		}
		else if (e.PropertyName == "HorizontalScale")
		{
			HorizontalScale = GetViewModel().HorizontalScale;
		}
	}

	private void ShowAxis()
	{
		if (GetViewModel() == null)
		{
			return;
		}

		// The axis is created once and reused. The Contains check prevents a second copy when
		// ShowAxis runs again.
		if (_axis == null)
		{
			_axis = CreateAxis();
		}

		if (!GetLayers().Contains(_axis))
		{
			GetLayers().Add(_axis);
		}
	}

	private void HideAxis()
	{
		if (_axis != null && GetLayers().Contains(_axis))
		{
			GetLayers().Remove(_axis);
		}
	}

	#region FrameworkElement Overrides

	/// <summary>
	/// Draws nothing itself; each layer renders its own content in Refresh, so InvalidateVisual on
	/// this element re-renders every layer.
	/// </summary>
	protected override void OnRender(DrawingContext drawingContext)
	{
		foreach (var layer in GetLayers())
		{
			layer.Refresh();
		}
	}

	protected override int VisualChildrenCount
	{
		get { return GetLayers().Count; }
	}

	protected override Visual GetVisualChild(int index)
	{
		if (index < 0 || index >= VisualChildrenCount)
		{
			throw new ArgumentOutOfRangeException("index");
		}
		// Child order equals layer order, so later layers draw over earlier ones.
		return GetLayers()[index];
	}

	#endregion

	/// <summary>
	/// Gets the collection of layers which are drawn by this plot.
	/// </summary>
	protected ObservableCollection<LayerVisualBase> GetLayers()
	{
		// Created lazily so the constructor can subscribe to CollectionChanged before any layer
		// exists.
		if (_layers == null)
		{
			_layers = new ObservableCollection<LayerVisualBase>();
		}
		return _layers;
	}

	protected void SetLayers(ObservableCollection<LayerVisualBase> inLayers)
	{
		_layers = inLayers;
	}

	private void OnLayersChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// New layers are refreshed at once so they show content without waiting for the next
		// OnRender.
		if (e.NewItems != null)
			foreach (LayerVisualBase layer in e.NewItems)
			{
				visualChildren.Add(layer);
				layer.Refresh();
			}
		if (e.OldItems != null)
			foreach (LayerVisualBase layer in e.OldItems)
			{
				visualChildren.Remove(layer);
			}
	}

	/// <summary>
	/// Passes the available size to the view model for its scale calculations. FrameworkElement's
	/// base returns a zero size, so the element takes its size from its parent's arrange.
	/// </summary>
	protected override Size MeasureOverride(Size availableSize)
	{
		if (GetViewModel() != null)
			GetViewModel().RenderSize = availableSize;
		return base.MeasureOverride(availableSize);
	}

	/// <summary>
	/// Updates the cursor which is used when the image is in move or in zoom mode.
	/// </summary>
	private void UpdateCursor()
	{
		// Cursor shapes are taken from FrameworkElement resources in the application dictionary;
		// Ruler and MeasureHeight share one cursor. Null means the parent's cursor is inherited.
		switch (TrackWorkspace.Instance.VisualPlotterMouseMode)
		{
			case MapTool.Move:
				Cursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;
				break;
			case MapTool.DropPin:
				Cursor = ((FrameworkElement)Application.Current.Resources["DropPinCursor"]).Cursor;
				break;
			case MapTool.Zoom:
				Cursor = ((FrameworkElement)Application.Current.Resources["ZoomCursor"]).Cursor;
				break;
			case MapTool.Ruler:
			case MapTool.MeasureHeight:
				Cursor = ((FrameworkElement)Application.Current.Resources["RulerCursor"]).Cursor;
				break;
			default:
				Cursor = null;
				break;
		}
	}

	/// <summary>
	/// Zooms the plot to the given area.
	/// </summary>
	protected void ZoomToRect(Rect area)
	{
		// Capture the values in case we are going to do an animation.
		var oldUpperLimit = GetViewModel().UpperLimit;
		// Old values are saved before the view model is changed, because the view model's change
		// events update the dependency properties synchronously.
		var oldLowerLimit = GetViewModel().LowerLimit;
		var oldLeft = Position;
		var oldHorizontalScale = GetViewModel().HorizontalScale;

		// area is in data coordinates: X is time, Top is the upper limit and Bottom the lower
		// limit. The lower limit is kept at least GetMinimumHeight() below the top.
		var centerDepth = area.Top + area.Height / 2;

		GetViewModel().UpperLimit = area.Top;
		GetViewModel().LowerLimit = Math.Max(area.Top + SonarChannelViewModel.GetMinimumHeight(), area.Bottom);

		GetViewModel().VerticalPosition = centerDepth - GetViewModel().Height / 2;

		var horizontalScale = TimePerPixel(area.Width);
		GetViewModel().HorizontalScale = horizontalScale;

		var center_ms = area.Left + area.Width / 2;
		// Position is set to the area's centre plus half of Width_ms, read after the new scale is
		// assigned, then clamped to the time axis range. For example, centre 4500 with a 1000 ms
		// span gives 5000.
		var clamped_ms = Math.Max((double)GetTimeAxis().MinTimePosition, Math.Min((double)GetTimeAxis().MaxTimePosition, center_ms + Width_ms / 2));

		GetTimeAxis().Position = clamped_ms;

		// Each changed property is animated from its old value over 350 ms. FillBehavior.Stop
		// drops the animation at the end, so the property falls back to the base value already set
		// through the view model.
		if (oldLowerLimit != LowerLimit)
		{
			var animation = new DoubleAnimation
			{
				From = oldLowerLimit,
				To = LowerLimit,
				Duration = TimeSpan.FromMilliseconds(350),
				FillBehavior = FillBehavior.Stop
			};

			BeginAnimation(LowerLimitProperty, animation, HandoffBehavior.SnapshotAndReplace);
		}

		if (oldUpperLimit != UpperLimit)
		{
			var animation = new DoubleAnimation
			{
				From = oldUpperLimit,
				To = UpperLimit,
				Duration = TimeSpan.FromMilliseconds(350),
				FillBehavior = FillBehavior.Stop
			};

			BeginAnimation(UpperLimitProperty, animation, HandoffBehavior.SnapshotAndReplace);
		}

		if (oldHorizontalScale != HorizontalScale)
		{
			var animation = new DoubleAnimation
			{
				From = oldHorizontalScale,
				To = GetViewModel().HorizontalScale,
				Duration = TimeSpan.FromMilliseconds(350),
				FillBehavior = FillBehavior.Stop
			};

			BeginAnimation(HorizontalScaleProperty, animation, HandoffBehavior.SnapshotAndReplace);
		}

		if (oldLeft != Position)
		{
			var animation = new DoubleAnimation
			{
				From = oldLeft,
				To = GetTimeAxis().Position,
				Duration = TimeSpan.FromMilliseconds(350),
				FillBehavior = FillBehavior.Stop
			};

			BeginAnimation(PositionProperty, animation, HandoffBehavior.SnapshotAndReplace);
		}
	}

	/// <summary>
	/// Zooms the plot with the specified factor, around the center point.
	/// The factor determines how much the horizontal scale is increased. 
	/// The vertical scale and time interval horizontal scale are increased accordingly.
	/// </summary>
	/// <param name="scale">The increase factor: 1 means no increase, smaller than 1 zooms in, bigger than 1 zooms out.</param>
	/// <param name="center">For zooming in and out in a non-centered way; the Data point that should be centered after the operation.</param>
	protected virtual void ZoomAt(double scale, Point center)
	{
		// AutoFit is turned off first so manual zooming is not undone. Widths and heights are
		// scaled about the centre's relative offset. For example, Width_ms = 1000, Position =
		// 5000, center.X = 4500 and scale = 0.8 give addedWidth = -200 and origRatio = -0.5. The
		// new X is then 4900 with width 800, so 4500 stays half a span from the new X. Vertically,
		// Height 20, UpperLimit 10 and center.Y 20 give Y = 12 and height 16, keeping 20 in the
		// middle.
		GetViewModel().AutoFit = false;
		var addedWidth = GetViewModel().Width_ms * scale - GetViewModel().Width_ms;
		var origRatio = (center.X - Position) / GetViewModel().Width_ms;
		var addedHeight = GetViewModel().Height * scale - GetViewModel().Height;

		double max, min;
		// Only the width of RenderSize is used, to turn the proposed span into a horizontal scale.
		var renderSize = RenderSize;
		var heightRatio = (center.Y - GetViewModel().UpperLimit) / GetViewModel().Height;
		// Calculate preferred zoom region
		var zoom = new Rect
		{
			X = Position - addedWidth * origRatio,
			Width = GetViewModel().Width_ms + addedWidth,

			// SmallestDisplayedValue and LargestDisplayedValue are used to calculate DisplayHeight
			// so they can be used as a zooming measure.
			Y = GetViewModel().UpperLimit - addedHeight * heightRatio,
			Height = GetViewModel().Height + addedHeight
		};

		// Boundaries for SmallestDisplayedValue and LargestDisplayedValue
		GetViewModel().GetScaledBoundaries(out max, out min);

		// Calculate the horizontal scale we would have with the preferred zoom region
		double proposedScale = zoom.Width / renderSize.Width;

		// Compare with minimum and maximum allowed horizontal scales
		if (proposedScale >= SonarChannelViewModel.MinimumHorizontalScale && proposedScale <= SonarChannelViewModel.MaximumHorizontalScale)
		{
			// Zooming is allowed
			GetTimeAxis().Position = zoom.Left;
			// When the proposed scale falls outside the allowed range, the horizontal view is left
			// unchanged, but the vertical checks below still run.
			GetViewModel().HorizontalScale = zoom.Width / renderSize.Width;
		}

		// Check if zooming vertically is needed 
		if (zoom.Height > max - min)
		{
			// Zooming out past the whole value range snaps to the full boundaries from
			// GetScaledBoundaries and turns AutoFit back on.
			zoom = new Rect
			{
				X = Position - addedWidth * origRatio,
				Width = GetViewModel().Width_ms + addedWidth,
				Y = min,
				Height = max - min
			};
			GetViewModel().AutoFit = true;
		}

		// Zoom vertically within the allowed range
		if (zoom.Height >= SonarChannelViewModel.GetMinimumHeight() && zoom.Height <= max)
		{
			// Limits are applied only when the height lies between the minimum height and max;
			// otherwise the vertical view stays as it was.
			GetViewModel().UpperLimit = zoom.Top;
			GetViewModel().LowerLimit = Math.Max(zoom.Top + SonarChannelViewModel.GetMinimumHeight(), zoom.Bottom);
		}
	}

	private void OnMouseWheel(object sender, MouseWheelEventArgs e)
	{
		// Negative Delta (wheel toward the user) zooms out by _wheelZoomFactor; positive Delta zooms in,
		// both around the data point under the pointer.
		var zoomFactor = e.Delta < 0 ? _wheelZoomFactor : 1 / _wheelZoomFactor;
		var center = new Point(PointToTime(e.GetPosition(this)), PointToValue(e.GetPosition(this)));
		ZoomAt(zoomFactor, center);
	}

	/// <summary>
	/// Ends dragging with the left button and zooms to the selected rectangle.
	/// </summary>
	protected virtual void HandleLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		// Runs for every left release: it releases capture, stops the pan tracker and resumes
		// playback whatever mode started the press.
		ReleaseMouseCapture();
		_lastDragPoint = null;
		panGesture?.Stop();
		GetTimeAxis().ResumePlaybackAfterScroll();

		var position = new Point(PointToTime(e.GetPosition(this)), PointToValue(e.GetPosition(this)));

		if (_zoomSelection != null && GetLayers().Contains(_zoomSelection))
		{
			// The selection goes at release. A zoom happens only if the drag moved on both axes.
			// The two corners are ordered and clamped: time to the time axis range, the top to at
			// least MinUpperLimit and the bottom to at most MaxLowerLimit.
			GetLayers().Remove(_zoomSelection);
			if (position.X != _beginDrag.Value.X && position.Y != _beginDrag.Value.Y)
			{
				GetViewModel().AutoFit = false;
				double clampedX = Math.Max(GetTimeAxis().MinTimePosition, Math.Min(position.X, _beginDrag.Value.X));
				double clampedY1 = Math.Max(GetViewModel().MinUpperLimit, Math.Min(position.Y, _beginDrag.Value.Y));
				double clampedY2 = Math.Min(GetViewModel().MaxLowerLimit, Math.Max(position.Y, _beginDrag.Value.Y));
				double clampedX2 = Math.Min(Math.Max(position.X, _beginDrag.Value.X), (double)GetTimeAxis().MaxTimePosition);
				ZoomToRect(new Rect(new Point(clampedX, clampedY1), new Point(clampedX2, clampedY2)));
			}
		}

		_zoomSelection = null;
		_beginDrag = null;
		Mouse.OverrideCursor = null;
	}

	private void OnMouseMiddleButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton == MouseButton.Middle)
		{
			ReleaseMouseCapture();
			Mouse.OverrideCursor = null;
			_lastDragPoint = null;
			GetTimeAxis().ResumePlaybackAfterScroll();
		}
	}

	/// <summary>
	/// Registered for every button, so any press moves keyboard focus here, which is what lets
	/// HandleKeyboard receive keys. The drag setup below runs only for the middle button.
	/// </summary>
	private void OnMiddleMouseButtonDown(object sender, MouseButtonEventArgs e)
	{
		// Begin dragging the map with the middle mouse button.
		Keyboard.Focus(this);
		if (e.ChangedButton == MouseButton.Middle)
		{
			CaptureMouse();
			Mouse.OverrideCursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;
			GetTimeAxis().PausePlaybackForScroll();
			_lastDragPoint = new Point
			{
				X = PointToTime(e.GetPosition(this)),
				Y = PointToValue(e.GetPosition(this))
			};
		}
	}

	/// <summary>
	/// Closes a possibly open context menu when the screen is touched.
	/// </summary>
	private void OnTouchDown(object sender, TouchEventArgs e)
	{
		// Any touch closes an open menu, so a new touch-hold starts with a fresh one.
		if (ContextMenu != null)
			ContextMenu.IsOpen = false;
	}

	/// <summary>
	/// Creates and opens the context menu when the screen is touched and held.
	/// </summary>
	private void OnTouchHold(object sender, EventArgs e)
	{
		var touch = e as TouchEventArgs;
		if (touch != null)
		{
			// A touch-hold builds the menu for the touched position and opens it explicitly.
			MakeContextMenu(WorldCoordinatesAt(touch.GetTouchPoint(this).Position));
			ContextMenu.IsOpen = true;
		}
	}

	/// <summary>
	/// Builds the context menu for the given position.
	/// </summary>
	private void MakeContextMenu(GPSCoordinate gpsPos)
	{
		ContextMenu contextMenu;

		contextMenu = new System.Windows.Controls.ContextMenu()
		{
			Background = new SolidColorBrush()
			{
				Color = System.Windows.Media.Colors.White
			},
			HasDropShadow = false,
			FontSize = 14,
			Foreground = System.Windows.Media.Brushes.DimGray,
			FontWeight = FontWeights.Bold,
			FontFamily = new System.Windows.Media.FontFamily("Segoe UI")
		};

		// The items come from the waypoint collection view model for the given GPS position; null
		// leaves the menu empty. A new menu replaces the old one on every call.
		IEnumerable<object> items = TrackWorkspace.Instance.WaypointCollectionViewModel.BuildContextMenuItems(contextMenu, gpsPos);
		if (items != null)
		{
			foreach (object item in items)
				contextMenu.Items.Add(item);
		}

		ContextMenu = contextMenu;
	}

	/// <summary>
	/// Handle RightButtonDown events to initiate Waypoint ContextMenu.
	/// </summary>
	protected virtual void HandleRightButtonDown(object sender, MouseButtonEventArgs e)
	{
		// The menu is only built and assigned here; WPF's own context-menu handling opens it when
		// the right-click completes.
		MakeContextMenu(WorldCoordinatesAt(e.GetPosition(this)));
	}

	/// <summary>
	/// Handle LeftMouseButtonDown events to support zooming and panning actions
	/// </summary>
	protected virtual void HandleLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// Any scroll animation on the time axis is stopped first so it does not fight the new
		// gesture.
		GetTimeAxis().ClearScrollAnimation();

		// Auto fit the image when double-clicking on it.
		if (e.ClickCount == 2)
		{
			// The first click of a double-click has already run the mode's action (for example,
			// dropping a pin in DropPin mode); the second click only turns on auto-fit.
			GetViewModel().AutoFit = true;
			e.Handled = true;
			return;
		}

		switch (TrackWorkspace.Instance.VisualPlotterMouseMode)
		{
			case MapTool.Move:
				Mouse.Capture(this);
				Mouse.OverrideCursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;
				GetTimeAxis().PausePlaybackForScroll();
				_lastDragPoint = new Point
						   {
							   X = PointToTime(e.GetPosition(this)),
							   Y = PointToValue(e.GetPosition(this))
						   };

				// panGesture is replaced on each Move-mode press.
				panGesture = new MouseDragTracker(this);

				break;
			case MapTool.DropPin:
				{
					GPSCoordinate position = WorldCoordinatesAt(e.GetPosition(this));
					TrackWorkspace.Instance.WaypointCollectionViewModel.AddWaypointAt(position.Latitude, position.Longitude);
				}
				break;
			case MapTool.Zoom:
				Mouse.Capture(this);
				Mouse.OverrideCursor = Cursors.Cross;
				GetTimeAxis().PausePlaybackForScroll();
				// A selection left from an earlier drag is removed before the new one starts at
				// the pressed data point.
				if (_zoomSelection != null && GetLayers().Contains(_zoomSelection))
					GetLayers().Remove(_zoomSelection);
				_beginDrag = new Point(PointToTime(e.GetPosition(this)), PointToValue(e.GetPosition(this)));
				_zoomSelection = new SelectionRectangle(this, _beginDrag.Value);
				GetLayers().Add(_zoomSelection);
				break;
		}
	}

	/// <summary>
	/// Handles dragging pointer along the screen.
	/// </summary>
	protected virtual void HandleMouseMove(object sender, MouseEventArgs e)
	{
		Point p;
		if (GetTimeAxis() != null)
		{
			// Whenever a time axis is set, every mouse move reports the geographic coordinate
			// under the pointer to the workspace.
			var mouseCoordinate = WorldCoordinatesAt(e.GetPosition(this));
			TrackWorkspace.Instance.SetMouseGpsCoordinate(mouseCoordinate);
		}
		// Panning
		if (this == Mouse.Captured)
		{
			// Drag around the map
			if (_lastDragPoint.HasValue)
			{
				double deltaX, deltaY;
				Point posNow = new Point
				{
					X = PointToTime(e.GetPosition(this)),
					Y = PointToValue(e.GetPosition(this))
				};

				// The anchor is never updated. Shifting the view by the delta brings the grabbed
				// data point back under the pointer when the mapping is linear. For example,
				// grabbing time 4000 and moving to where 4100 is shown lowers Position by 100.
				p = _lastDragPoint.Value;
				deltaX = posNow.X - p.X;
				deltaY = posNow.Y - p.Y;

				GetViewModel().VerticalPosition -= deltaY;
				GetTimeAxis().Position -= deltaX;
			}

			// Zoom around using the left mouse button
			else if (_beginDrag.HasValue && (_zoomSelection != null))
			{
				// Stretches the selection rectangle to the pointer in data coordinates and redraws
				// just that layer.
				_zoomSelection.SetEndPoint(new Point(PointToTime(e.GetPosition(this)), PointToValue(e.GetPosition(this))));
				_zoomSelection.Refresh();
			}
		}
	}
}
