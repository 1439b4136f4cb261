/*
 * Sizes, positions and draws a chart legend as a transparent overlay view. Measure computes the
 * legend's size from its items and title, docks it against the chart area and sets the view's
 * Frame in chart coordinates. LayoutSubviews then places the title label and the items' collection
 * view in the view's own coordinates and picks the scroll direction. The private fields pass
 * results between these steps, so their order matters: item size first, then title size, then the
 * collection-view rectangle. A rounded background is drawn behind everything when a color or
 * border is set.
 */
using CoreGraphics;
using Foundation;
using System;
using UIKit;

namespace BriteZo.iOS
{
	internal class ChartLegendView : UIView
	{
		internal BriteZoLegend ChartLegend { get; set; }


		internal BriteZo Chart { get; set; }


		/// <summary>
		/// Area the legend is placed against: the size passed to Measure, replaced by the chart or
		/// series clip rect when Placement is Outside or Inside.
		/// </summary>
		private CGRect chartFrame;

		/// <summary>
		/// Legend size including edge insets but excluding outer margins; it is left unchanged when
		/// measuring finds nothing to show.
		/// </summary>
		private CGSize frameSize;

		/// <summary>
		/// Title size from MeasureLegendTitle, set during Measure and reused by TitleFrame and
		/// FrameYTop.
		/// </summary>
		private CGSize titleSize;

		/// <summary>
		/// Legend origin in chart coordinates, before margins are added.
		/// </summary>
		private nfloat frameX;

		private nfloat frameY;

		/// <summary>
		/// Height of the item rows alone, without the title, recorded by FrameHeight so
		/// MeasureLegendFrame can swap in the wrapped height.
		/// </summary>
		private double wrapFrameHeight;

		internal UICollectionView CollectionView { get; set; }

		internal LegendLayout LegendLayout { get; set; }

		/// <summary>
		/// Rectangle for the items' collection view, computed in Measure and moved into local
		/// coordinates by TitleFrame.
		/// </summary>
		internal CGRect CollectionViewFrame { get; set; }

		public ChartLegendView(BriteZo chart)
		{
			Chart = chart;
			// Keeps chartFrame usable before the first Measure call.
			chartFrame = Chart.ChartClipRect;
			frameSize = CGSize.Empty;
			// Raises the layer so the legend draws above sibling chart layers.
			Layer.ZPosition = 20;
			BackgroundColor = UIColor.Clear;
		}

		public override void Draw(CGRect rect)
		{
			if (ChartLegend != null && ChartLegend.Visible)
			{
				// The rounded rectangle uses frameSize and not rect, inset 2.5 points on each side
				// so a border stroke is not clipped at the view edges.
				if (ChartLegend.BackgroundColor != UIColor.Clear || ChartLegend.BorderColor != UIColor.Clear)
				{
					DrawingContext drawingContext = new DrawingContext();
					drawingContext.Context = UIGraphics.GetCurrentContext();
					drawingContext.DrawRoundedRect(new CGRect(2.5, 2.5, (double)(frameSize.Width - 5), (double)(frameSize.Height - 5)), ChartLegend.BackgroundColor, ChartLegend.BorderColor, ChartLegend.BorderWidth, ChartLegend.Dashes, ChartLegend.CornerRadius);
				}

			}
			base.Draw(rect);
		}

		internal void NeedsLayoutAndDisplay()
		{
			// Requests both passes because layout moves the title and collection view, and display
			// redraws the background.
			SetNeedsLayout();
			SetNeedsDisplay();
		}

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();
			if (Chart == null)
			{
				return;
			}
			// The title is placed whenever the legend is visible, even when there are no items.
			if (Chart.Legend.Visible)
			{
				AddTitle();
			}
			if (Chart.Legend.Visible && Chart.LegendItems.Count > 0)
			{
				// Direction cases: a fixed orientation without wrap scrolls along that
				// orientation. Otherwise Left/Right docking scrolls vertically. Top/Bottom docking
				// scrolls vertically only when wrapping. Everything else, such as Float, scrolls
				// vertically. Example: Automatic orientation docked at Bottom without wrap scrolls
				// horizontally.
				if (ChartLegend.Orientation == BriteZoLegendOrientation.Vertical && ChartLegend.OverflowMode != ChartLegendOverflowMode.Wrap)
				{
					LegendLayout.ScrollDirection = UICollectionViewScrollDirection.Vertical;
				}
				else if (ChartLegend.Orientation == BriteZoLegendOrientation.Horizontal && ChartLegend.OverflowMode != ChartLegendOverflowMode.Wrap)
				{
					LegendLayout.ScrollDirection = UICollectionViewScrollDirection.Horizontal;
				}
				else if (ChartLegend.DockPosition == BriteZoLegendPosition.Left || ChartLegend.DockPosition == BriteZoLegendPosition.Right)
				{
					LegendLayout.ScrollDirection = UICollectionViewScrollDirection.Vertical;
				}
				else if (ChartLegend.DockPosition == BriteZoLegendPosition.Top || ChartLegend.DockPosition == BriteZoLegendPosition.Bottom)
				{
					LegendLayout.ScrollDirection = ((ChartLegend.OverflowMode == ChartLegendOverflowMode.Wrap) ? UICollectionViewScrollDirection.Vertical : UICollectionViewScrollDirection.Horizontal);
				}
				else
				{
					LegendLayout.ScrollDirection = UICollectionViewScrollDirection.Vertical;
				}
				CollectionView.Frame = CollectionViewFrame;
				Chart.Legend.RefreshLegendItems();
				CollectionView.SetNeedsLayout();
				CollectionView.SetNeedsDisplay();
				return;
			}
			// With no visible items, the collection view shrinks to an empty frame instead of
			// being removed, so it can be shown again later.
			if (CollectionView == null)
			{
				return;
			}
			CollectionView.Frame = CGRect.Empty;
			CollectionView.SetNeedsDisplay();
			CollectionView.SetNeedsLayout();
		}

		/// <summary>
		/// Needs frameSize and titleSize set beforehand. It docks the legend by setting
		/// frameX/frameY, then returns the collection rectangle: the origin moved in by the edge
		/// insets, and the size reduced by the insets and the title height.
		/// </summary>
		private CGRect LegendCollectionViewFrame()
		{
			if (ChartLegend.Placement == LegendPosition.Outside)
			{
				chartFrame = Chart.ChartClipRect;
			}
			else if (ChartLegend.Placement == LegendPosition.Inside)
			{
				chartFrame = (CGRect)Chart.ActualSeriesClipRect;
			}
			frameX = 0;
			frameY = 0;
			if (ChartLegend.DockPosition == BriteZoLegendPosition.Bottom)
			{
				FrameXTopBottom();
				FrameYBottom();
			}
			else if (ChartLegend.DockPosition == BriteZoLegendPosition.Top)
			{
				FrameXTopBottom();
				FrameYTop();
			}
			else if (ChartLegend.DockPosition == BriteZoLegendPosition.Left)
			{
				FrameXLeft();
				FrameYLeftRight();
			}
			else if (ChartLegend.DockPosition == BriteZoLegendPosition.Right)
			{
				FrameXRight();
				FrameYLeftRight();
			}
			// Float ignores the docking math and uses the offsets as an absolute origin.
			if (ChartLegend.DockPosition == BriteZoLegendPosition.Float)
			{
				frameX = (nfloat)ChartLegend.OffsetX;
				frameY = (nfloat)ChartLegend.OffsetY;
			}
			nfloat collectionX = frameX + ChartLegend.EdgeInsets.Left;
			nfloat collectionY = frameY + ChartLegend.EdgeInsets.Top;
			UIEdgeInsets edgeInsets = ChartLegend.EdgeInsets;
			nfloat collectionWidth = frameSize.Width - edgeInsets.Left - edgeInsets.Right;
			nfloat collectionHeight = frameSize.Height - titleSize.Height - edgeInsets.Top - edgeInsets.Bottom;
			return new CGRect(collectionX, collectionY, collectionWidth, collectionHeight);
		}

		/// <summary>
		/// Stops early if either dimension is not positive, keeping the previous frameSize. In wrap
		/// mode, only the single-row item height is replaced with the wrapped height. Example: item
		/// height 20, title 15, insets 5+5 give 45 with wrapFrameHeight 20. A wrapped height of 60
		/// then gives 60 + (45 - 20) = 85.
		/// </summary>
		private void MeasureLegendFrame()
		{
			nfloat frameWidth = FrameWidth() + ChartLegend.EdgeInsets.Left + ChartLegend.EdgeInsets.Right;
			nfloat frameHeight = FrameHeight() + ChartLegend.EdgeInsets.Top + ChartLegend.EdgeInsets.Bottom;
			if (frameHeight <= 0 || frameWidth <= 0)
			{
				return;
			}
			if (ChartLegend.OverflowMode == ChartLegendOverflowMode.Wrap)
			{
				double chartLegendMaxWidth = ChartLegend.MaxWidth;
				nfloat arrangedFrameHeight;
				// A NaN MaxWidth means no limit. A smaller MaxWidth narrows the legend and the
				// wrap width.
				if (!double.IsNaN(chartLegendMaxWidth) && chartLegendMaxWidth < (double)frameWidth)
				{
					arrangedFrameHeight = GetWrapHeight((nfloat)chartLegendMaxWidth);
					frameWidth = (nfloat)chartLegendMaxWidth;
				}
				else
				{
					arrangedFrameHeight = GetWrapHeight(frameWidth);
				}
				frameHeight = (nfloat)((double)arrangedFrameHeight + ((double)frameHeight - wrapFrameHeight));
			}
			frameSize = new CGSize(frameWidth, frameHeight);
			SetNeedsDisplay();
		}

		/// <summary>
		/// Walks the items, adding each cell's width plus horizontal item margins. When the running
		/// width reaches frameWidth, the current item starts a new row. The tallest cell, with
		/// vertical margins, in the index range tracked by loopIndex and lastMaxIndexLoop is then
		/// added to the total. Example: cells of width 40 and width limit 100: the third item
		/// overflows, so the row height is the taller of items 0 and 1.
		/// </summary>
		internal nfloat GetWrapHeight(nfloat frameWidth)
		{
			nfloat wrapWidth = 0;
			nfloat itemMarginLeft = ChartLegend.ItemMargin.Left;
			nfloat itemMarginRight = ChartLegend.ItemMargin.Right;
			double wrapHeight = 0;
			double maxCellHt = 0;
			int loopIndex = 0;
			int lastMaxIndexLoop = 0;
			foreach (ChartLegendItem item in Chart.LegendItems)
			{
				nfloat width = CellWidth(item) + itemMarginLeft + itemMarginRight;
				wrapWidth += width;
				if (wrapWidth >= frameWidth)
				{
					wrapWidth = width;
					// A single item at least as wide as the limit still counts toward the range.
					if (wrapWidth >= frameWidth)
					{
						loopIndex++;
					}
					for (int i = lastMaxIndexLoop; i < loopIndex + lastMaxIndexLoop; i++)
					{
						if (i < Chart.LegendItems.Count)
						{
							nfloat cellHeight = ChartLegend.ItemMargin.Top + ChartLegend.ItemMargin.Bottom + CellHeight(Chart.LegendItems[i]);
							maxCellHt = Math.Max(maxCellHt, (double)cellHeight);
						}
					}
					lastMaxIndexLoop = loopIndex;
					wrapHeight += maxCellHt;
					maxCellHt = 0;
				}
				else
				{
					loopIndex++;
				}
				// The row still open at the last item is added using that item's own height with
				// margins. An empty item list returns 0.
				if (item.Index == Chart.LegendItems.Count - 1 && wrapWidth < frameWidth)
				{
					wrapHeight += (double)CellHeight(item) + (double)ChartLegend.ItemMargin.Top + (double)ChartLegend.ItemMargin.Bottom;
				}
			}
			return (nfloat)wrapHeight;
		}




		/// <summary>
		/// Returns frameSize as it was before the title-width fallback and before margins, while
		/// Frame is set with margins. A hidden legend returns an empty size and leaves Frame
		/// untouched.
		/// </summary>
		public CGSize Measure(CGRect availableSize)
		{
			if (!(ChartLegend.Visible))
			{
				return CGSize.Empty;
			}
			chartFrame = availableSize;
			MeasureLegendFrame();
			CGSize size = frameSize;
			titleSize = MeasureLegendTitle();
			CollectionViewFrame = LegendCollectionViewFrame();
			// With no item width, the legend takes the title's width and shifts left by half of
			// it, so the title stays centered on the original center point.
			if (frameSize.Width == 0)
			{
				frameSize.Width = titleSize.Width;
				frameX -= titleSize.Width / 2;
			}
			// The origin moves by the left and top margins, and the width and height also grow by
			// the margins on both sides.
			Frame = new CGRect(frameX + ChartLegend.Margin.Left, frameY + ChartLegend.Margin.Top, frameSize.Width + ChartLegend.Margin.Left + ChartLegend.Margin.Right, frameSize.Height + ChartLegend.Margin.Top + ChartLegend.Margin.Bottom);
			return size;
		}

		/// <summary>
		/// Moves the collection rectangle to local coordinates below the title, then returns a
		/// title rectangle directly above it with the same x and width. Example: insets 5 and title
		/// height 20 put the collection at (5, 25) and the title at (5, 5, width, 20).
		/// </summary>
		private CGRect TitleFrame()
		{
			UIEdgeInsets titlePadding = ChartLegend.EdgeInsets;
			nfloat x = titlePadding.Left;
			nfloat y = titleSize.Height + titlePadding.Top;
			CollectionViewFrame = new CGRect(x, y, CollectionViewFrame.Size.Width, CollectionViewFrame.Size.Height);
			if (CollectionViewFrame.Size.Width == 0)
			{
				CollectionViewFrame = new CGRect(CollectionViewFrame.X - titleSize.Width / 2, CollectionViewFrame.Y, titleSize.Width, CollectionViewFrame.Size.Height);
			}
			x = CollectionViewFrame.X;
			nfloat y1 = CollectionViewFrame.Y - titleSize.Height;
			nfloat width = CollectionViewFrame.Size.Width;
			nfloat height = titleSize.Height;
			return new CGRect(x, y1, width, height);
		}

		private void AddTitle()
		{
			ChartLegend.TitleAlias.Frame = TitleFrame();
			// A null title color or border color falls back to clear.
			ChartLegend.TitleAlias.Layer.BackgroundColor = ChartLegend.Title.BackgroundColor == null ? UIColor.Clear.CGColor : ChartLegend.Title.BackgroundColor?.CGColor;
			ChartLegend.TitleAlias.Layer.BorderColor = ChartLegend.Title.BorderColor == null ? UIColor.Clear.CGColor : ChartLegend.Title.BorderColor.CGColor;
			ChartLegend.TitleAlias.Layer.BorderWidth = (nfloat)ChartLegend.Title.BorderWidth;
			ChartLegend.Title.SetLabel(ChartLegend.TitleAlias);
			// Adds the label only once, because layout runs repeatedly.
			if (!ChartLegend.TitleAlias.IsDescendantOfView(this))
			{
				AddSubview(ChartLegend.TitleAlias);
			}
		}

		/// <summary>
		/// Centers the legend horizontally on the chart area and then applies OffsetX. Example:
		/// chart x 10 and width 300 with legend width 100 gives 10 + 150 - 50 = 110.
		/// </summary>
		private void FrameXTopBottom()
		{
			nfloat x = 0;
			x = (chartFrame.Size.Width / 2) - (frameSize.Width / 2) + chartFrame.X;
			if (frameSize.Width == chartFrame.Size.Width)
			{
				x = chartFrame.X;
			}
			frameX = x + (nfloat)ChartLegend.OffsetX;

		}

		/// <summary>
		/// The vertical counterpart of FrameXTopBottom for Left/Right docking, applying OffsetY.
		/// </summary>
		private void FrameYLeftRight()
		{
			nfloat y = 0;
			y = (chartFrame.Size.Height / 2) - (frameSize.Height / 2) + chartFrame.Y;
			if (frameSize.Height == chartFrame.Size.Height)
			{
				y = chartFrame.Y;
			}
			frameY = y + (nfloat)ChartLegend.OffsetY;
		}

		private void FrameYTop()
		{
			nfloat y = 0;
			y = chartFrame.Y;
			// For Inside placement, the legend is pushed down by the legend title's height.
			if (ChartLegend.Placement == LegendPosition.Inside)
			{
				y = chartFrame.Y + titleSize.Height;
			}
			frameY = y + (nfloat)ChartLegend.OffsetY;
		}

		private void FrameYBottom()
		{
			// Aligns the legend's bottom edge with the chart area's bottom. Example: chart y 0 and
			// height 400 with legend height 50 gives y = 350 before the offset.
			frameY = chartFrame.Size.Height - frameSize.Height + chartFrame.Y + (nfloat)ChartLegend.OffsetY;
		}

		private void FrameXLeft()
		{
			frameX = chartFrame.X + (nfloat)ChartLegend.OffsetX;
		}

		private void FrameXRight()
		{
			frameX = chartFrame.Size.Width - frameSize.Width + chartFrame.X + (nfloat)ChartLegend.OffsetX;
		}

		/// <summary>
		/// Zero when there are no items. Wrap mode and horizontal layouts use the summed row width.
		/// Vertical, Float and Automatic with Left/Right docking use the widest cell. A combination
		/// matching neither branch stays 0. The result is widened to the title when one is set.
		/// </summary>
		internal nfloat FrameWidth()
		{
			nfloat frameWidth = 0;
			if (Chart.LegendItems.Count > 0)
			{
				if (ChartLegend.OverflowMode == ChartLegendOverflowMode.Wrap)
				{
					frameWidth = HorizontalFrameWidth();
				}
				else
					if (ChartLegend.Orientation == BriteZoLegendOrientation.Horizontal || (ChartLegend.Orientation == BriteZoLegendOrientation.Automatic && (ChartLegend.DockPosition == BriteZoLegendPosition.Top || ChartLegend.DockPosition == BriteZoLegendPosition.Bottom)))
				{
					frameWidth = HorizontalFrameWidth();
				}
				else if (ChartLegend.Orientation == BriteZoLegendOrientation.Vertical || ChartLegend.DockPosition == BriteZoLegendPosition.Float || (ChartLegend.Orientation == BriteZoLegendOrientation.Automatic && (ChartLegend.DockPosition == BriteZoLegendPosition.Left || ChartLegend.DockPosition == BriteZoLegendPosition.Right)))
				{
					frameWidth = VerticalFrameWidth();
				}
			}
			if (ChartLegend.Title.Text != null && ChartLegend.Title.Text.Length > 0)
			{
				CGSize titleSize = MeasureLegendTitle();
				if (titleSize.Width > frameWidth)
				{
					frameWidth = titleSize.Width;
				}
			}
			return frameWidth;
		}

		internal nfloat FrameHeight()
		{
			nfloat height = 0;
			if (Chart.LegendItems.Count > 0)
			{
				if (ChartLegend.OverflowMode == ChartLegendOverflowMode.Wrap)
				{
					height = HorizontalFrameHeight();
				}
				else
					if (ChartLegend.Orientation == BriteZoLegendOrientation.Horizontal || (ChartLegend.Orientation == BriteZoLegendOrientation.Automatic && (ChartLegend.DockPosition == BriteZoLegendPosition.Top || ChartLegend.DockPosition == BriteZoLegendPosition.Bottom)))
				{
					height = HorizontalFrameHeight();
				}
				else if (ChartLegend.Orientation == BriteZoLegendOrientation.Vertical || ChartLegend.DockPosition == BriteZoLegendPosition.Float || (ChartLegend.Orientation == BriteZoLegendOrientation.Automatic && (ChartLegend.DockPosition == BriteZoLegendPosition.Left || ChartLegend.DockPosition == BriteZoLegendPosition.Right)))
				{
					height = VerticalFrameHeight();
				}
			}
			// Stored before the title height is added; MeasureLegendFrame depends on this split.
			wrapFrameHeight = (double)height;
			if (ChartLegend.Title.Text != null && ChartLegend.Title.Text.Length > 0)
			{
				CGSize titleSize = MeasureLegendTitle();
				height += titleSize.Height;
			}
			return height;

		}

		/// <summary>
		/// Sums the widths of both regular and trendline items. The margin term works out to (count
		/// + 2) × (left + right). Example: three 50-wide cells with 5/5 margins give 200. The
		/// result is capped at the chart width when that width is known.
		/// </summary>
		private nfloat HorizontalFrameWidth()
		{
			nfloat frameWidth = 0;
			nfloat width = 0;
			foreach (ChartLegendItem item in Chart.LegendItems)
			{
				width += CellWidth(item);
			}
			int totLength = Chart.LegendItems.Count;
			if (Chart.TrendlineLegendItems != null)
			{
				foreach (ChartLegendItem item in Chart.TrendlineLegendItems)
				{
					width += CellWidth(item);
				}
				totLength += Chart.TrendlineLegendItems.Count;
			}
			frameWidth = ChartLegend.ItemMargin.Left + ChartLegend.ItemMargin.Right + (nfloat)(totLength + 1) * (ChartLegend.ItemMargin.Left + ChartLegend.ItemMargin.Right) + width;
			if (ChartLegend.OverflowMode == ChartLegendOverflowMode.Wrap)
			{
				// In wrap mode with Left/Right docking and a known chart width, the width becomes
				// a share of the chart: PercentageWidth percent when MaxWidth is NaN, otherwise
				// the full width. Example: width 400 at 25 percent gives 100.
				frameWidth = (chartFrame.Size.Width != 0 && ((ChartLegend.DockPosition == BriteZoLegendPosition.Left) || (ChartLegend.DockPosition == BriteZoLegendPosition.Right))) ? (nfloat)((double)chartFrame.Width * (Double.IsNaN(ChartLegend.MaxWidth) ? ChartLegend.PercentageWidth / 100d : 1d)) : (nfloat)Math.Min((double)chartFrame.Width, (double)frameWidth);
			}
			if (chartFrame.Size.Width != 0)
			{
				frameWidth = (nfloat)Math.Min((double)chartFrame.Width, (double)frameWidth);
			}
			return frameWidth;
		}

		/// <summary>
		/// One row only, sized by the first item. Callers check that at least one item exists.
		/// </summary>
		private nfloat HorizontalFrameHeight()
		{
			nfloat frameHeight = 0;
			frameHeight = ChartLegend.ItemMargin.Top + ChartLegend.ItemMargin.Bottom + CellHeight(Chart.LegendItems[0]);
			return frameHeight;
		}

		/// <summary>
		/// Widest cell among regular and trendline items plus one pair of horizontal margins.
		/// </summary>
		private nfloat VerticalFrameWidth()
		{
			nfloat frameWidth = 0;
			nfloat maxWidth = 0;
			foreach (ChartLegendItem item in Chart.LegendItems)
			{
				maxWidth = (nfloat)Math.Max((double)maxWidth, (double)CellWidth(item));
			}
			if (Chart.TrendlineLegendItems != null)
			{
				foreach (ChartLegendItem item in Chart.TrendlineLegendItems)
				{
					maxWidth = (nfloat)Math.Max((double)maxWidth, (double)CellWidth(item));
				}
			}
			frameWidth = ChartLegend.ItemMargin.Left + ChartLegend.ItemMargin.Right + maxWidth;
			return frameWidth;
		}

		/// <summary>
		/// Stacks all cells, counting vertical margins count times in total. The result is capped
		/// at the chart height, so a zero chart height yields zero.
		/// </summary>
		private nfloat VerticalFrameHeight()
		{
			nfloat frameHeight = 0;
			nfloat height = 0;
			foreach (ChartLegendItem item in Chart.LegendItems)
			{
				height += CellHeight(item);
			}
			int totLength = Chart.LegendItems.Count;
			if (Chart.TrendlineLegendItems != null)
			{
				foreach (ChartLegendItem item in Chart.TrendlineLegendItems)
				{
					height += CellHeight(item);
				}
				totLength += Chart.TrendlineLegendItems.Count;
			}
			frameHeight = ChartLegend.ItemMargin.Top + ChartLegend.ItemMargin.Bottom + height + (nfloat)(totLength - 1) * (ChartLegend.ItemMargin.Top + ChartLegend.ItemMargin.Bottom);
			return (nfloat)Math.Min((double)chartFrame.Height, (double)frameHeight);
		}

		/// <summary>
		/// A custom View supplies its own width. Otherwise the width is the label's width plus the
		/// style margins, plus IconWidth when icons are shown and the icon is not None. Example:
		/// margins 4/4, label 60 and icon 12 give 80.
		/// </summary>
		private nfloat CellWidth(ChartLegendItem item)
		{
			nfloat cellWidth = 0;
			if (item.View == null)
			{
				FTLegendLabelStyle labelStyle = ChartLegend.LabelStyle;
				if (item.LabelStyle != null)
				{
					labelStyle = item.LabelStyle;
				}
				CGSize labelSize = item.Label == null ? CGSize.Empty : UIStringDrawing.StringSize(item.Label, labelStyle.Font);
				// The trendline's icon takes precedence over the series icon.
				BriteZoLegendIcon icon = item.Trendline != null ? item.Trendline.LegendIcon : item.Series.LegendIcon;
				cellWidth = !ChartLegend.IsIconVisible || icon == BriteZoLegendIcon.None ? labelStyle.Margin.Left + labelSize.Width + labelStyle.Margin.Right : (nfloat)ChartLegend.IconWidth + labelStyle.Margin.Left + labelSize.Width + labelStyle.Margin.Right;
			}
			else
			{
				cellWidth = item.View.Frame.Width;
			}
			return cellWidth;
		}

		private nfloat CellHeight(ChartLegendItem item)
		{
			nfloat cellHeight = 0;
			if (item.View == null)
			{
				FTLegendLabelStyle labelStyle = ChartLegend.LabelStyle;
				if (item.LabelStyle != null)
				{
					labelStyle = item.LabelStyle;
				}
				CGSize labelSize = item.Label == null ? CGSize.Empty : UIStringDrawing.StringSize(item.Label, labelStyle.Font);
				BriteZoLegendIcon icon = item.Trendline != null ? item.Trendline.LegendIcon : item.Series.LegendIcon;
				// With an icon, the taller of the icon and the margined, rounded label wins.
				// Example: IconHeight 12, margins 2/2 and label height 14.4 give 18.
				cellHeight = !ChartLegend.IsIconVisible || icon == BriteZoLegendIcon.None ? labelStyle.Margin.Top + labelSize.Height + labelStyle.Margin.Bottom : (nfloat)Math.Max((double)ChartLegend.IconHeight, (double)(labelStyle.Margin.Top + labelStyle.Margin.Bottom) + Math.Round((double)labelSize.Height));
			}
			else
			{
				cellHeight = item.View.Frame.Height;
			}
			return cellHeight;

		}

		/// <summary>
		/// The width is the maximum over all cells, but the height comes from the last item
		/// measured. With no items the result is empty.
		/// </summary>
		public CGSize CellMaxWidth()
		{
			nfloat maxWidth = 0;
			CGSize labelSize = CGSize.Empty;
			foreach (ChartLegendItem item in Chart.LegendItems)
			{
				labelSize = CellSize(item);
				maxWidth = (nfloat)Math.Max((double)maxWidth, (double)labelSize.Width);
			}
			if (Chart.TrendlineLegendItems != null)
			{
				foreach (ChartLegendItem item in Chart.TrendlineLegendItems)
				{
					labelSize = CellSize(item);
					maxWidth = (nfloat)Math.Max((double)maxWidth, (double)labelSize.Width);
				}
			}
			labelSize.Width = (nfloat)maxWidth;
			return labelSize;
		}

		internal CGSize CellSize(ChartLegendItem item)
		{
			return new CGSize(CellWidth(item), CellHeight(item));
		}

		/// <summary>
		/// The text size plus the title's edge insets, each dimension rounded with Math.Round.
		/// Example: width 57.3 with 4 + 4 insets gives 65. A missing or empty title yields an empty
		/// size.
		/// </summary>
		internal CGSize MeasureLegendTitle()
		{
			CGSize size = CGSize.Empty;
			BriteZoTitle title = ChartLegend.Title;
			if (title != null && title.Text != null && title.Text.Length > 0)
			{
				size = UIStringDrawing.StringSize(title.Text, title.Font);
				nfloat height = (nfloat)(Math.Round((double)(size.Height + title.EdgeInsets.Top + title.EdgeInsets.Bottom)));
				nfloat width = (nfloat)(Math.Round((double)(size.Width + title.EdgeInsets.Left + title.EdgeInsets.Right)));
				size.Height = height;
				size.Width = width;
			}
			return size;
		}

		/// <summary>
		/// Disposes the layout, delegate and data source, detaches the view and clears the
		/// property, so a repeat call returns at the null check.
		/// </summary>
		internal void DisposeCollectionView()
		{
			if (CollectionView == null)
			{
				return;
			}
			if (CollectionView.CollectionViewLayout != null)
			{
				(CollectionView.CollectionViewLayout).Dispose();
			}
			 
			if (CollectionView.Delegate != null)
			{
				(CollectionView.Delegate).Dispose();
				CollectionView.Delegate = null;
			}
			if (CollectionView.DataSource != null)
			{
				(CollectionView.DataSource).Dispose();
				CollectionView.DataSource = null;
			}
			ChartUtils.RemoveSuperView(CollectionView);
			(CollectionView).Dispose();
			CollectionView = null;
		}

		protected override void Dispose(bool disposing)
		{
			// The collection view is torn down before the base view releases its native resources.
			DisposeCollectionView();
			base.Dispose(disposing);
		}


	}
}
