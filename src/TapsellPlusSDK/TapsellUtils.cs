/*
 * Integer constants for banner sizes, named by width and height, and for banner alignment. Each
 * group is numbered from 1.
 */
using System;
namespace TapsellPlusSDK {
    /// <summary>
    /// Type of banners
    /// </summary>
    public struct BannerType {
        /// <summary>
        /// Seven sizes, 1 to 7 in listed order; none uses 0.
        /// </summary>
        public const int Banner320X50 = 1;
        public const int Banner320X100 = 2;
        public const int Banner250X250 = 3;
        public const int Banner300X250 = 4;
        public const int Banner468X60 = 5;
        public const int Banner728X90 = 6;
        public const int Banner160x600 = 7;
    }
    /// <summary>
    /// Alignment of banner.
    /// </summary>
    public struct Gravity {
        public const int Top = 1;
        public const int Bottom = 2;
        public const int Left = 3;
        public const int Right = 4;
        public const int Center = 5;
    }
}
