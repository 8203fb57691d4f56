using System;
using UnityEngine;

namespace Assets.Scripts.DailyQuests
{
    /// <summary>
    /// Тип приобретаемого объекта.
    /// </summary>
    [Flags]
    public enum AcquirableObjectType
    {
        Undefined = 0,
        Chest = 1 << 2,
        /// <summary>
        /// 16
        /// </summary>
        Sword = 1 << 4,
        /// <summary>
        /// 32
        /// </summary>
        Axe = 1 << 5,
        /// <summary>
        /// 64
        /// </summary>
        Knives = 1 << 6,
        /// <summary>
        /// 128
        /// </summary>
        Bomb = 1 << 7,
        /// <summary>
        /// 256
        /// </summary>
        Flail = 1 << 8,
        /// <summary>
        /// 512
        /// </summary>
        Hammer = 1 << 9,
        /// <summary>
        /// 1024
        /// </summary>
        Lance = 1 << 10,
        /// <summary>
        /// 2048
        /// </summary>
        ThrowingSpears = 1 << 11,
        /// <summary>
        /// 4096
        /// </summary>
        Shurikens = 1 << 12,
        /// <summary>
        /// 8192
        /// </summary>
        Rockets = 1 << 13,
        /// <summary>
        /// 16384
        /// </summary>
        Pistol = 1 << 14,
        /// <summary>
        /// 32768
        /// </summary>
        Blunderbuss = 1 << 15,
        /// <summary>
        /// 65536
        /// </summary>
        Cannon = 1 << 16,
        Weapon = Sword | Sword | Axe | Knives | Bomb | Flail | Hammer | Lance | ThrowingSpears | Shurikens | Rockets | Pistol | Blunderbuss | Cannon,
    }
}
