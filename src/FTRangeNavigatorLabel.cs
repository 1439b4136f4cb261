/*
 * Text label for the range navigator, visible by default; the handle constructor wraps an existing
 * native object.
 */
using System;
using Foundation;
using ObjCRuntime;

namespace BriteZo.iOS
{
	public class FTRangeNavigatorLabel : NSObject
	{
		public FTRangeNavigatorLabel()
		{
		}

		public FTRangeNavigatorLabel(nint handle) : base((NativeHandle)handle)
		{
		}

		public string Text { get; set; }

		private bool _isVisible = true;
		public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }
	}
}
