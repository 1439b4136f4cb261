// Stand-in for the iOS host API (UIKit): only the members that src/ calls, so the library runs off the device.
using System;
namespace UIKit
{
    public class UIColor { }
    public class UIView { }
    public class UIEvent { }
    public class UIFont { }
    public class UITapGestureRecognizer { }
    public class UIGestureRecognizer { }
    public class UILabel { }
    public class UICollectionView { }
    public class UICollectionViewCell { }
    public class UICollectionViewLayout { }
    public class UICollectionViewLayoutAttributes { }
    public class UICollectionViewFlowLayout { }
    public class UICollectionViewDelegateFlowLayout { }
    public class UICollectionViewDataSource { }
    public class UIStringAttributes { }
    public class UITouch { }
    public class UIScreen { }
    public class UIImage { }
    public class UIApplication { }
    public struct UIEdgeInsets { }
    public enum UITextAlignment { }
    public enum UILineBreakMode { }
    public enum UIDeviceOrientation { }
    public static class UIGraphics { }
}
