/*
 * Holds the ordered list of sonar channels with their visibility and lets the user swap two
 * channels by drag and drop. The constructor builds the list from saved layout settings, sorted by
 * their stored index, and pairs each channel with its view model where one exists. A completed
 * swap notifies the listeners registered through AddChangeListener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using LorroZo.Core;
using GalteZo.UserSettings;
using Views;

public sealed partial class SonarChannelDropTarget : IDropTarget
{
	private NotifyHandler changeListeners;

	private ObservableList<ChannelVisibility> channels;

	public SonarChannelDropTarget(List<SonarChannelViewModel> channelViewModels)
	{
		SonarLayoutSettings layoutSettings = new SonarLayoutSettings();
		// Keyed by stored index so that channels are added in that order; a duplicate index keeps
		// the last setting read.
		SortedList<int, SonarChannelLayoutSettings> orderedSettings = new SortedList<int, SonarChannelLayoutSettings>();
		foreach (SonarChannelLayoutSettings setting in layoutSettings.SonarChannelLayoutSettings)
		{
			orderedSettings[setting.Index] = setting;
		}
		foreach (KeyValuePair<int, SonarChannelLayoutSettings> entry in orderedSettings)
		{
			AddChannel(entry.Value.Channel, channelViewModels, entry.Value.Visibile);
		}
		Channels.ItemChanged += OnChannelChanged;
	}

	/// <summary>
	/// Retries the compare-and-swap until no other thread has replaced the delegate in between, so
	/// concurrent adds and removes are not lost.
	/// </summary>
	public void AddChangeListener(NotifyHandler handler)
	{
		NotifyHandler current = changeListeners;
		NotifyHandler previous;
		do
		{
			previous = current;
			NotifyHandler combined = (NotifyHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref changeListeners, combined, previous);
		}
		while (current != previous);
	}

	public void RemoveChangeListener(NotifyHandler handler)
	{
		NotifyHandler current = changeListeners;
		NotifyHandler previous;
		do
		{
			previous = current;
			NotifyHandler remaining = (NotifyHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref changeListeners, remaining, previous);
		}
		while (current != previous);
	}

	private void OnChannelChanged(object sender, ValueChangedEventArgs e)
	{
		if (e.PropertyName == ResourceStringLoader.GetString(535843218))
		{
			OnLayoutChanged();
		}
	}

	private void OnLayoutChanged()
	{
	}

	/// <summary>
	/// Uses the first view model the matcher accepts. Without one, the channel is still listed
	/// through a MissingChannelSlot with its default visibility.
	/// </summary>
	private void AddChannel(eSonarChannel channel, List<SonarChannelViewModel> channelViewModels, bool visible)
	{
		ChannelMatcher matcher = new ChannelMatcher();
		matcher.Channel = channel;
		SonarChannelViewModel viewModel = channelViewModels.FirstOrDefault(matcher.Matches);
		if (viewModel != null)
		{
			Channels.Add(new ChannelVisibility(matcher.Channel, this, viewModel) { Visible = visible });
			return;
		}
		Channels.Add(new MissingChannelSlot(matcher.Channel, this));
	}

	/// <summary>
	/// True if any channel other than the given one is visible; an empty list gives false.
	/// </summary>
	public bool HasOtherVisibleChannel(eSonarChannel channel)
	{
		foreach (ChannelVisibility item in Channels)
		{
			if (item.Visible && item.Channel != channel)
			{
				return true;
			}
		}
		return false;
	}

	public ObservableList<ChannelVisibility> Channels
	{
		get
		{
			if (channels == null)
			{
				channels = new ObservableList<ChannelVisibility>();
			}
			return channels;
		}
	}

	public void DragOver(IDropInfo dropInfo)
	{
		ChannelVisibility source = dropInfo.Data as ChannelVisibility;
		ChannelVisibility target = dropInfo.TargetItem as ChannelVisibility;
		// Two nulls count as equal, so dragging over empty space offers no move.
		if (source != target)
		{
			dropInfo.DropTargetAdorner = typeof(ChannelDropAdorner);
			dropInfo.Effects = DragDropEffects.Move;
		}
	}

	public void Drop(IDropInfo dropInfo)
	{
		ChannelVisibility source = dropInfo.Data as ChannelVisibility;
		ChannelVisibility target = dropInfo.TargetItem as ChannelVisibility;
		// Swaps the two positions rather than inserting: dropping A onto C in [A, B, C] gives [C,
		// B, A].
		if (source != null && target != null && source != target)
		{
			int sourceIndex = Channels.IndexOf(source);
			int targetIndex = Channels.IndexOf(target);
			Channels[sourceIndex] = target;
			Channels[targetIndex] = source;
			OnLayoutChanged();
			if (changeListeners != null)
			{
				changeListeners(this, new EventArgs());
			}
		}
	}

	private sealed partial class ChannelMatcher
	{
		public eSonarChannel Channel;
	}
}
