/*
 * Declares the delegate signatures used for layer, selection, progress, rendering and status
 * callbacks. Most take an untyped sender and one argument. CollectionChangedHandler and
 * StatusChangedHandler pass the AssetLayerBase instead, and StatusHandler takes only an Asset.
 */
using System;
using System.Collections.Specialized;

public delegate void CollectionChangedHandler(AssetLayerBase layer, NotifyCollectionChangedEventArgs e);
public delegate void ItemChangedHandler(object sender, AssetsChangedEventArgs e);
public delegate void ComponentsChangedHandler(object sender, ComponentInfo e);
public delegate void ItemEventHandler(object sender, ValueChangedEventArgs e);
public delegate void SettingChangedHandler(object sender, SettingChangedEventArgs e);
/// <summary>
/// SelectionChangedHandler and ValueChangedHandler have the same signature, so one method can serve
/// both, though the two delegate types can't be assigned to each other.
/// </summary>
public delegate void SelectionChangedHandler(object sender, GeoCoordinate coordinate);
public delegate void ActionRequestedHandler(object sender);
public delegate void ValueChangedHandler(object sender, GeoCoordinate coordinate);
public delegate void StateChangedHandler(object sender);
public delegate void FlagChangedHandler(object sender, bool value);
public delegate void RefreshHandler(object sender);
public delegate void NotifyHandler(object sender, EventArgs e);
public delegate void ProgressHandler(object sender, ProgressInfo e);
public delegate void DragDeltaHandler(object sender, DragDeltaEventArgs e);
public delegate void ClickHandler(object sender, ClickInfo e);
public delegate void ItemSelectedHandler(object sender, SampleEventArgs e);
public delegate void HoverHandler(object sender, SampleEventArgs e);
public delegate void DragHandler(object sender, SampleEventArgs e);
public delegate void PinDroppedHandler(object sender, PinDroppedEventArgs e);
public delegate void CompletedHandler(object sender, GeographicExtentEventArgs e);
public delegate void RenderHandler(object sender, GeographicExtentArgs e);
/// <summary>
/// The zoom arrives as a plain double, not wrapped in an event-args object.
/// </summary>
public delegate void ZoomChangedHandler(object sender, double zoom);
public delegate void StatusHandler(Asset asset);
public delegate void StatusChangedHandler(AssetLayerBase layer, Asset asset);
