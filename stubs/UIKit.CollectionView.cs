// Stand-in for the iOS host API (UIKit collection views): only the members that src/ calls.
using System;
namespace UIKit
{
    public class UICollectionView { }
    public class UICollectionViewCell { }
    public class UICollectionViewLayout { }
    public class UICollectionViewLayoutAttributes { }
    public class UICollectionViewFlowLayout { }
    public class UICollectionViewDelegateFlowLayout { }
    public class UICollectionViewDataSource { }
}
