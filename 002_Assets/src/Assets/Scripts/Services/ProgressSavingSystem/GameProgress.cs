/*
 * Converts a player's saved progress between live game state and a compact byte array. Local takes
 * a snapshot of the current values in GameData and GameSettings, and Empty gives defaults.
 * ToByteArray packs either one into a 78-byte fixed header, followed by length-prefixed bit-flag
 * blocks for followers and spells and a final helmet flag block. FromByteArray reads the revision
 * number from the first two bytes and decodes that revision's layout, from 1 to 12. Any field an
 * older layout lacked is filled from the current game state. Flags map to positions in reference
 * lists, so the follower, spell and sorted character lists must keep their order between saving
 * and loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Player.Spells;

namespace Assets.Scripts.Services.ProgressSavingSystem
{
    /// <summary>
    /// Holds one save's values as plain properties. Because the constructor is private, instances
    /// come only from Local, Empty or FromByteArray.
    /// </summary>
    public class GameProgress
    {
        /// <summary>
        /// This number is written into the first two bytes of each array ToByteArray produces,
        /// whatever the Revision property holds. FromByteArray's case 12 reads the current layout,
        /// so a layout change needs a new number and a new case, while the existing cases keep
        /// reading older data.
        /// </summary>
        private const ushort RevisionNumber = 12;
        /// <summary>
        /// Length of the fixed header. The last field, the Ghostland highscore, is written at 74
        /// and ends at 77, so the follower block's length byte sits at 78. Adding a fixed field
        /// means raising this value and moving every block after it.
        /// </summary>
        private const int ByteArraySize = 78;
        /// <summary>
        /// Bits per byte in the flag blocks. Flag i lives in byte i / 8 of the bit area at bit i %
        /// 8; for example, flag 10 is in byte 1 with mask 4.
        /// </summary>
        private const int ByteBitsCount = 8;

        /// <summary>
        /// These are byte positions in the fixed header. Each one follows the previous by the size
        /// BitConverter gives its type: 2 for the ushort revision and the short tutorial chest
        /// count, 4 for each int, 8 for each DateTime binary value and 1 for each bool. For
        /// example, NextGiftTime takes bytes 18–25, so the tower chest flag is at 26 and StarsCount
        /// at 27.
        /// </summary>
        private const int RevisionOffset = 0;
        private const int HighscoreOffset = 2;
        private const int GameSessionsAmountOffset = 6;
        private const int TowerLevelOffset = 10;
        private const int KingChestsAmountOffset = 14;
        private const int NextGiftTimeOffset = 18;
        private const int IsTowerChestOpenedOffset = 26;
        /// <summary>
        /// StarsCount, CrownsCount and TowerPower are ints that take 27–30, 31–34 and 35–38. The
        /// short tutorial chest count therefore begins at 39.
        /// </summary>
        private const int StarsCountOffset = 27;
        private const int CrownsCountOffset = 31;
        private const int TowerPowerOffset = 35;
        private const int TutorialChestsAmountOffset = 39;
        private const int CommonChestsAmountOffset = 41;
        private const int RareChestsAmountOffset = 45;
        private const int EpicChestsAmountOffset = 49;
        private const int IsFollowerTutorialCompleteOffset = 53;
        private const int IsChestTutorialCompleteOffset = 54;
        private const int IsQuestTutorialCompleteOffset = 55;
        private const int IsReviveUsedOffset = 56;
        private const int HasSomethingPurchasedOffset = 57;
        private const int NextDailyCrownsOfferTimeOffset = 58;
        private const int TropicsHighscoreOffset = 66;

        /// <summary>
        /// Cache for SerializableCharacters. It is null until the first read, and it is static so
        /// that every instance and both serialization directions share one character ordering.
        /// </summary>
        private static CharacterController[] _serializableCharacters;

        /// <summary>
        /// Starts all three lists empty, so an instance has lists even if an initializer leaves one
        /// unset; the factories in this class assign them again.
        /// </summary>
        private GameProgress()
        {
            SavedFollowers = new List<FollowerType>();
            AvailableSpells = new List<SpellType>();
            AvailableHelmetsIds = new List<string>();
        }

        /// <summary>
        /// Characters sorted by SerializationIndex, built on first access through the
        /// null-coalescing assignment and reused afterwards. A character's position in this array
        /// is the bit its helmet flag takes. A character inserted with a lower SerializationIndex
        /// therefore shifts the bit of every character after it. The list is read only once, so
        /// later changes to GameSettings.CharactersList do not reach it.
        /// </summary>
        private static CharacterController[] SerializableCharacters
        {
            get
            {
                return _serializableCharacters ??
                       (_serializableCharacters =
                           GameSettings.CharactersList.OrderBy(x => x.SerializationIndex).ToArray());
            }
        }

        /// <summary>
        /// Holds the revision the data was read from, or RevisionNumber for Local and Empty.
        /// ToByteArray does not read it and writes the constant instead.
        /// </summary>
        public ushort Revision { get; set; }
        /// <summary>
        /// Stored at HighscoreOffset, bytes 2–5. It is the one value FromByteArray may reset for
        /// old revisions.
        /// </summary>
        public int SummerlandVolcanoHighscore { get; set; }
        public int GameSessionsAmount { get; set; }
        public int TowerLevel { get; set; }
        public int KingChestsAmount { get; set; }
        /// <summary>
        /// DateTimes are stored with ToBinary, which keeps the DateTimeKind, so FromBinary restores
        /// the same kind when the data is read back.
        /// </summary>
        public DateTime NextGiftTime { get; set; }
        public bool IsTowerGiftChestOpened { get; set; }
        public int StarsCount { get; set; }
        public int CrownsCount { get; set; }
        public int TowerPower { get; set; }
        /// <summary>
        /// This is the only two-byte counter in the header; it occupies bytes 39–40.
        /// </summary>
        public short TutorialChestsCount { get; set; }
        public int CommonChestsCount { get; set; }
        public int RareChestsCount { get; set; }
        public int EpicChestsCount { get; set; }
        public bool IsChestsTutorialComplete { get; set; }
        public bool IsFollowersTutorialComplete { get; set; }
        public bool IsQuestsTutorialComplete { get; set; }
        public bool IsReviveUsed { get; set; }
        public bool HasSomethingPurchased { get; set; }
        public DateTime NextDailyCrownsOfferTime { get; set; }
        /// <summary>
        /// Saved at bytes 70–73. Data older than revision 10 has no slot for it, so decoding such
        /// data gives GameSettings.MaxEnergyCount.
        /// </summary>
        public int EnergyAmount { get; set; }
        public int TropicsHighscore { get; set; }
        /// <summary>
        /// Saved at bytes 74–77. Only revision 12 data carries it; older layouts take the live
        /// Ghostland highscore.
        /// </summary>
        public int GhostvilleHighscore { get; set; }
        /// <summary>
        /// These three lists are held as membership lists. On save, each becomes one flag per entry
        /// of a reference list: the follower types, the spell types or the sorted characters.
        /// Entries missing from that reference list are not saved, and duplicates collapse into one
        /// set flag.
        /// </summary>
        public List<FollowerType> SavedFollowers { get; private set; }
        public List<SpellType> AvailableSpells { get; private set; }
        public List<string> AvailableHelmetsIds { get; private set; }
        public static bool IsGameProgressUpdated { get; set; }

        /// <summary>
        /// Snapshot of the running game, built fresh on each read, so two reads can differ if the
        /// game state changes in between. The tutorial chest count passes through a byte cast
        /// before it widens to short, so only counts from 0 to 255 keep their value. ToList copies
        /// the helmet IDs into a new list; the follower and spell lists are assigned as GameData
        /// returns them.
        /// </summary>
        public static GameProgress Local
        {
            get
            {
                return new GameProgress
                {
                    Revision = RevisionNumber,
                    AvailableHelmetsIds = GameData.Characters.Collected.ToList(),
                    SummerlandVolcanoHighscore = GameData.GetWorldHighscore(WorldName.Summerland),
                    TowerLevel = GameData.Tower.CurrentLevel,
                    GameSessionsAmount = GameSettings.GameSessionsAmount,
                    KingChestsAmount = GameSettings.KingChestsAmount,
                    NextGiftTime = GameData.NextGiftTime,
                    IsTowerGiftChestOpened = GameData.IsTowerGiftChestOpened,
                    StarsCount = GameData.Resources.Stars.Value,
                    CrownsCount = GameData.Resources.Crowns.Value,
                    TowerPower = GameData.Tower.Power,
                    TutorialChestsCount =
                        (byte)GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                            UI.LockedChests.LockedChestRarity.Tutorial),
                    CommonChestsCount =
                        GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                            UI.LockedChests.LockedChestRarity.Common),
                    RareChestsCount =
                        GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Rare),
                    EpicChestsCount =
                        GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Epic),
                    IsFollowersTutorialComplete = GameData.IsFollowersTutorialComplete,
                    IsChestsTutorialComplete = GameData.Tutorial.IsFreeLockedChestUsed,
                    IsQuestsTutorialComplete = GameData.IsQuestsTutorialComplete,
                    IsReviveUsed = GameData.Tutorial.IsReviveUsed,
                    HasSomethingPurchased = GameData.HasSomethingPurchased,
                    NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                    TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                    GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                    SavedFollowers = GameData.Followers.SavedFollowers,
                    AvailableSpells = GameData.Tower.AvailableSpellTypes,
                    EnergyAmount = GameData.Resources.Energy
                };
            }
        }

        /// <summary>
        /// Defaults for a player with no progress, at the current revision, without reading any
        /// game state. NextGiftTime is DateTime.MinValue, while NextDailyCrownsOfferTime is the
        /// moment of the read, so each read gives a different offer time. Energy starts at 0 here,
        /// whereas decoding data older than revision 10 gives the maximum.
        /// </summary>
        public static GameProgress Empty
        {
            get
            {
                return new GameProgress
                {
                    Revision = RevisionNumber,
                    AvailableHelmetsIds = new List<string>(),
                    SummerlandVolcanoHighscore = 0,
                    TowerLevel = 0,
                    GameSessionsAmount = 0,
                    KingChestsAmount = 0,
                    NextGiftTime = DateTime.MinValue,
                    IsTowerGiftChestOpened = false,
                    StarsCount = 0,
                    CrownsCount = 0,
                    TowerPower = 0,
                    TutorialChestsCount = 0,
                    CommonChestsCount = 0,
                    RareChestsCount = 0,
                    EpicChestsCount = 0,
                    IsFollowersTutorialComplete = false,
                    IsChestsTutorialComplete = false,
                    IsQuestsTutorialComplete = false,
                    IsReviveUsed = false,
                    HasSomethingPurchased = false,
                    NextDailyCrownsOfferTime = DateTime.Now,
                    TropicsHighscore = 0,
                    GhostvilleHighscore = 0,
                    AvailableSpells = new List<SpellType>(),
                    SavedFollowers = new List<FollowerType>(),
                    EnergyAmount = 0
                };
            }
        }

        /// <summary>
        /// Writes source into target starting at initialIndex. If the bytes would run past the end,
        /// it logs an error and copies nothing, leaving the zeros of a fresh array. For example, 4
        /// bytes at index 76 of a 78-byte array would need 80 bytes, so they are skipped.
        /// ToByteArray sizes its array from the block lengths first, so each of its writes fits.
        /// </summary>
        private static void CopyData(byte[] target, int initialIndex, byte[] source)
        {
            if ((initialIndex + source.Length) > target.Length)
            {
                UnityEngine.Debug.LogError("Unexpected serializatio error: index is out of boundaries");
                return;
            }

            // Copies the whole source, starting at its first byte, without changing any target
            // byte outside the range.
            Array.Copy(source, 0, target, initialIndex, source.Length);
        }

        /// <summary>
        /// Reads a flag block written by ConvertBooleanArrayToBytes at startingIndex and yields, in
        /// order, the items of dataSource whose bit is set. Because it uses yield, nothing is read
        /// until the caller enumerates, which every call here does at once with ToList. If the
        /// array is too short for the stored count, the index throws during that enumeration.
        /// </summary>
        private static IEnumerable<T> ConvertBooleanArrayToDataList<T>(byte[] bytes, int startingIndex,
            IList<T> dataSource)
        {
            // The first two bytes hold the flag count; the bit area begins two bytes later.
            ushort amounts = BitConverter.ToUInt16(bytes, startingIndex);

            // Stops at the smaller of the stored count and the current list length. Flags past the
            // end of a shorter list are ignored, and list entries added since the save count as
            // unset. For example, 10 stored flags and 8 follower types read only the first 8.
            for (int i = 0; i < amounts && i < dataSource.Count; i++)
            {
                // Tests bit i % 8 of byte startingIndex + 2 + i / 8; for i = 10 that is byte
                // startingIndex + 3 with mask 4. Comparing the masked value with the mask is the
                // same as testing it for nonzero.
                if ((bytes[startingIndex + 2 + i / ByteBitsCount] & (1 << i % ByteBitsCount)) ==
                    (1 << i % ByteBitsCount))
                {
                    yield return dataSource[i];
                }
            }
        }

        /// <summary>
        /// Packs flags into a block: a two-byte count from BitConverter, then the flags eight to a
        /// byte, lowest bit first. Zero flags still produce a three-byte block, so a reader can
        /// always find a count and one byte.
        /// </summary>
        private static byte[] ConvertBooleanArrayToBytes(bool[] booleans)
        {
            // Exceeding 65535 flags only logs an error. The method continues, casts the count to
            // ushort, and the loop stops after 65535 flags.
            if (booleans.Length > ushort.MaxValue)
            {
                UnityEngine.Debug.LogError(string.Format("Maximal expected amount of helmets '{0}' exceeded ({1})",
                    ushort.MaxValue, booleans.Length));
            }

            // Rounds the flag count up to whole bytes. With 0 flags, (−1)/8 + 1 = 1 because C#
            // division truncates toward zero; 8 flags give 7/8 + 1 = 1, and 9 flags give 8/8 + 1 =
            // 2.
            int bytesAmount = (booleans.Length - 1) / ByteBitsCount + 1;
            // The two extra bytes hold the count ahead of the bit area.
            var bytes = new byte[2 + bytesAmount];

            // BitConverter writes the count in the machine's byte order, and
            // ConvertBooleanArrayToDataList reads it back with BitConverter in the same order.
            CopyData(bytes, 0, BitConverter.GetBytes((ushort)booleans.Length));

            for (int i = 0; i < booleans.Length && i < ushort.MaxValue; i++)
            {
                if (booleans[i])
                {
                    // 1 + i / 8 + 1 equals 2 + i / 8, counting from the first byte after the
                    // count. The OR keeps bits set earlier in the same byte. For example, flag 9
                    // sets mask 2 in byte 3.
                    bytes[1 + i / ByteBitsCount + 1] |= (byte)(1 << i % ByteBitsCount);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Serializes in the revision 12 layout. The 78-byte header comes first, then the follower
        /// block after its length byte, then the spell block after its length byte, then the helmet
        /// block, which needs no length because it runs to the end. Values come from this
        /// instance's properties, but the reference lists that decide flag positions come from live
        /// GameData and the cached character order.
        /// </summary>
        public byte[] ToByteArray()
        {
            // One flag per sorted character, set when that character's Id appears in
            // AvailableHelmetsIds.
            byte[] charactersBytes = ConvertBooleanArrayToBytes(
                SerializableCharacters.Select(x => AvailableHelmetsIds.Contains(x.Id)).ToArray());
            // One flag per entry of GameData.Tower.SpellTypes, in that list's order. The follower
            // flags below follow GameData.Followers.FollowerTypes in the same way.
            byte[] spellsBytes =
                ConvertBooleanArrayToBytes(GameData.Tower.SpellTypes.Select(x => AvailableSpells.Contains(x)).ToArray());
            byte[] followersBytes =
                ConvertBooleanArrayToBytes(
                    GameData.Followers.FollowerTypes.Select(x => SavedFollowers.Contains(x)).ToArray());

            // Total size is the header, one length byte and the follower block, one length byte
            // and the spell block, then the helmet block. With blocks of 3, 4 and 5 bytes that is
            // 78 + 1 + 3 + 1 + 4 + 5 = 92.
            var bytes = new byte[ByteArraySize + 1 + followersBytes.Length + 1 + spellsBytes.Length + charactersBytes.Length];

            // Writes the constant rather than the Revision property, so data decoded from an older
            // revision is saved in the current layout.
            CopyData(bytes, RevisionOffset, BitConverter.GetBytes(RevisionNumber));
            CopyData(bytes, HighscoreOffset, BitConverter.GetBytes(SummerlandVolcanoHighscore));
            CopyData(bytes, GameSessionsAmountOffset, BitConverter.GetBytes(GameSessionsAmount));
            CopyData(bytes, TowerLevelOffset, BitConverter.GetBytes(TowerLevel));
            CopyData(bytes, KingChestsAmountOffset, BitConverter.GetBytes(KingChestsAmount));
            // The 8-byte ToBinary value occupies bytes 18–25.
            CopyData(bytes, NextGiftTimeOffset, BitConverter.GetBytes(NextGiftTime.ToBinary()));
            // BitConverter gives one byte for a bool, 1 for true; on decode, ToBoolean treats any
            // nonzero byte as true.
            CopyData(bytes, IsTowerChestOpenedOffset, BitConverter.GetBytes(IsTowerGiftChestOpened));
            CopyData(bytes, StarsCountOffset, BitConverter.GetBytes(StarsCount));
            CopyData(bytes, CrownsCountOffset, BitConverter.GetBytes(CrownsCount));
            CopyData(bytes, TowerPowerOffset, BitConverter.GetBytes(TowerPower));
            // Takes two bytes, 39–40, because the property is a short; the common chest count
            // therefore starts at 41.
            CopyData(bytes, TutorialChestsAmountOffset, BitConverter.GetBytes(TutorialChestsCount));
            CopyData(bytes, CommonChestsAmountOffset, BitConverter.GetBytes(CommonChestsCount));
            CopyData(bytes, RareChestsAmountOffset, BitConverter.GetBytes(RareChestsCount));
            CopyData(bytes, EpicChestsAmountOffset, BitConverter.GetBytes(EpicChestsCount));
            CopyData(bytes, IsFollowerTutorialCompleteOffset, BitConverter.GetBytes(IsFollowersTutorialComplete));
            CopyData(bytes, IsChestTutorialCompleteOffset, BitConverter.GetBytes(IsChestsTutorialComplete));
            CopyData(bytes, IsQuestTutorialCompleteOffset, BitConverter.GetBytes(IsQuestsTutorialComplete));
            CopyData(bytes, IsReviveUsedOffset, BitConverter.GetBytes(IsReviveUsed));
            CopyData(bytes, HasSomethingPurchasedOffset, BitConverter.GetBytes(HasSomethingPurchased));
            // The second DateTime takes bytes 58–65, directly after the five one-byte flags at
            // 53–57.
            CopyData(bytes, NextDailyCrownsOfferTimeOffset, BitConverter.GetBytes(NextDailyCrownsOfferTime.ToBinary()));
            CopyData(bytes, TropicsHighscoreOffset, BitConverter.GetBytes(TropicsHighscore));
            // Energy fills bytes 70–73 and the Ghostland highscore fills 74–77, the last header
            // bytes before ByteArraySize.
            CopyData(bytes, 70, BitConverter.GetBytes(EnergyAmount));
            CopyData(bytes, 74, BitConverter.GetBytes(GhostvilleHighscore));
            // Casts the block length to byte, then writes it as a two-byte short. The follower
            // block copied next starts one byte later and overwrites the second byte, and
            // FromByteArray reads only the single byte at 78. Because of the byte cast, a block
            // must stay under 256 bytes, at most 253 × 8 = 2024 flags, for the stored length to
            // match.
            CopyData(bytes, ByteArraySize, BitConverter.GetBytes((short)(byte)followersBytes.Length));
            // The follower block begins at 79, right after its length byte.
            CopyData(bytes, ByteArraySize + 1, followersBytes);
            // Uses the same two-byte write for the spell block's length; the spell block copied
            // next overwrites its second byte.
            CopyData(bytes, ByteArraySize + 1 + followersBytes.Length, BitConverter.GetBytes((short)(byte)spellsBytes.Length));
            CopyData(bytes, ByteArraySize + 1 + followersBytes.Length + 1, spellsBytes);
            // The helmet block goes last. With F and S as the follower and spell block sizes, it
            // starts at 80 + F + S, which is where case 12 looks for it.
            CopyData(bytes, ByteArraySize + 1 + followersBytes.Length + 1 + spellsBytes.Length, charactersBytes);

            return bytes;
        }

        /// <summary>
        /// Decodes data of revisions 1 to 12, and logs and returns null for any other number. Each
        /// case reads only the fields its layout held and fills the rest from the current GameData,
        /// GameSettings or fixed values. For old data, the result therefore reflects whatever that
        /// state holds at the time of the call. The array length is not checked, so an array too
        /// short for its revision makes a BitConverter call or an index throw.
        /// </summary>
        public static GameProgress FromByteArray(byte[] byteArray)
        {
            // The revision and the Summerland highscore sit at these offsets in every layout, so
            // both are read before a case is chosen.
            ushort revision = BitConverter.ToUInt16(byteArray, RevisionOffset);
            int summerlandVolcanoHighscore = BitConverter.ToInt32(byteArray, HighscoreOffset);

            // For data older than revision 11, the highscore is checked with
            // GameData.IsSuspiciousHighscore and reset to 0 when flagged; revisions 11 and 12 keep
            // the value as stored.
            if (revision < 11 && GameData.IsSuspiciousHighscore(summerlandVolcanoHighscore))
            {
                summerlandVolcanoHighscore = 0;
            }

            // Each case fixes where the flag data begins: right after the last header field that
            // revision had. Helmets start at 26, 27, 35, 39 and 57 for revisions 1 to 5. From
            // revision 6 the blocks are length-prefixed, and the first length byte is at 57, 58,
            // 66, 70, 74 (revisions 10 and 11) and 78.
            switch (revision)
            {
                // Revision 1 holds the sessions count at 6, king chests at 14 and the gift time at
                // 18–25, with the helmet block right after at 26. The tower level slot is not read
                // and comes out as 0. Everything else comes from the current game state, and
                // energy comes from GameSettings.MaxEnergyCount.
                case 1:
                {
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = 0,
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = GameData.IsTowerGiftChestOpened,
                        StarsCount = GameData.Resources.Stars.Value,
                        CrownsCount = GameData.Resources.Crowns.Value,
                        TowerPower = GameData.Tower.Power,
                        TutorialChestsCount =
                            (short)
                                GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                    UI.LockedChests.LockedChestRarity.Tutorial),
                        CommonChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                UI.LockedChests.LockedChestRarity.Common),
                        RareChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Rare),
                        EpicChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Epic),
                        IsFollowersTutorialComplete = GameData.IsFollowersTutorialComplete,
                        IsChestsTutorialComplete = GameData.Tutorial.IsFreeLockedChestUsed,
                        IsQuestsTutorialComplete = GameData.IsQuestsTutorialComplete,
                        IsReviveUsed = GameData.Tutorial.IsReviveUsed,
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 26, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        AvailableSpells = GameData.Tower.AvailableSpellTypes,
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 2 adds the tower gift chest flag at 26, which pushes the helmet block
                // to 27; the tower level is still 0.
                case 2:
                {
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = 0,
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = GameData.Resources.Stars.Value,
                        CrownsCount = GameData.Resources.Crowns.Value,
                        TowerPower = GameData.Tower.Power,
                        TutorialChestsCount =
                            (short)
                                GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                    UI.LockedChests.LockedChestRarity.Tutorial),
                        CommonChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                UI.LockedChests.LockedChestRarity.Common),
                        RareChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Rare),
                        EpicChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Epic),
                        IsFollowersTutorialComplete = GameData.IsFollowersTutorialComplete,
                        IsChestsTutorialComplete = GameData.Tutorial.IsFreeLockedChestUsed,
                        IsQuestsTutorialComplete = GameData.IsQuestsTutorialComplete,
                        IsReviveUsed = GameData.Tutorial.IsReviveUsed,
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 27, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        AvailableSpells = GameData.Tower.AvailableSpellTypes,
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 3 adds the tower level at 10 and the stars and crowns at 27 and 31, so
                // the helmet block starts at 35.
                case 3:
                {
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = GameData.Tower.Power,
                        TutorialChestsCount =
                            (short)
                                GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                    UI.LockedChests.LockedChestRarity.Tutorial),
                        CommonChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                UI.LockedChests.LockedChestRarity.Common),
                        RareChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Rare),
                        EpicChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Epic),
                        IsFollowersTutorialComplete = GameData.IsFollowersTutorialComplete,
                        IsChestsTutorialComplete = GameData.Tutorial.IsFreeLockedChestUsed,
                        IsQuestsTutorialComplete = GameData.IsQuestsTutorialComplete,
                        IsReviveUsed = GameData.Tutorial.IsReviveUsed,
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 35, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        AvailableSpells = GameData.Tower.AvailableSpellTypes,
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 4 adds tower power at 35, which moves the helmet block to 39.
                case 4:
                {
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount =
                            (short)
                                GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                    UI.LockedChests.LockedChestRarity.Tutorial),
                        CommonChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(
                                UI.LockedChests.LockedChestRarity.Common),
                        RareChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Rare),
                        EpicChestsCount =
                            GameData.LockedChests.GetGatheredLockedChestsCountByRarity(UI.LockedChests.LockedChestRarity.Epic),
                        IsFollowersTutorialComplete = GameData.IsFollowersTutorialComplete,
                        IsChestsTutorialComplete = GameData.Tutorial.IsFreeLockedChestUsed,
                        IsQuestsTutorialComplete = GameData.IsQuestsTutorialComplete,
                        IsReviveUsed = GameData.Tutorial.IsReviveUsed,
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 39, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        AvailableSpells = GameData.Tower.AvailableSpellTypes,
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 5 adds the four chest counts at 39–52 and the four tutorial and revive
                // flags at 53–56, so the helmet block starts at 57. Purchases, the offer time,
                // followers, spells and the Tropics and Ghostland highscores still come from the
                // live game.
                case 5:
                {
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 57, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        AvailableSpells = GameData.Tower.AvailableSpellTypes,
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 6 is the first with two flag blocks: a length byte at 57, the spell
                // block from 58, and the helmet block right after the spell block.
                case 6:
                {
                    // Size in bytes of the spell block, count included. For example, a value of 4
                    // puts the helmet block at 62.
                    byte spellsOffset = byteArray[57];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = GameData.HasSomethingPurchased,
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers = GameData.Followers.SavedFollowers,
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(byteArray, 58, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray, 58 + spellsOffset, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 7 adds the purchase flag at 57 and a follower block. From 58 the
                // sequence is: follower length, follower block, spell length, spell block, helmet
                // block.
                case 7:
                {
                    // With F = byteArray[58], the spell length sits at 59 + F. For F = 3 that is
                    // 62, so spells start at 63 and, with a 4-byte spell block, helmets start at
                    // 67.
                    byte followersOffset = byteArray[58];
                    byte spellsOffset = byteArray[58 + followersOffset + 1];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = BitConverter.ToBoolean(byteArray, HasSomethingPurchasedOffset),
                        NextDailyCrownsOfferTime = GameData.NextDailyCrownsOfferTime,
                        SavedFollowers =
                            ConvertBooleanArrayToDataList(byteArray, 58 + 1,
                                GameData.Followers.FollowerTypes)
                                .ToList(),
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(
                                byteArray, 58 + 1 + followersOffset + 1, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(
                                byteArray, 58 + followersOffset + 1 + 1 + spellsOffset, SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 8 adds the daily crowns offer time at 58–65, so the same three-block
                // sequence now starts at 66.
                case 8:
                {
                    // Uses the same arithmetic as revision 7 with base 66: the follower block
                    // begins at 67 and the spell length sits at 67 + F.
                    byte followersOffset = byteArray[66];
                    byte spellsOffset = byteArray[66 + followersOffset + 1];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = BitConverter.ToBoolean(byteArray, HasSomethingPurchasedOffset),
                        NextDailyCrownsOfferTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextDailyCrownsOfferTimeOffset)),
                        SavedFollowers =
                            ConvertBooleanArrayToDataList(byteArray, 66 + 1, GameData.Followers.FollowerTypes)
                                .ToList(),
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(byteArray,
                                66 + 1 + followersOffset + 1, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray,
                                66 + followersOffset + 1 + 1 + spellsOffset,
                                SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        TropicsHighscore = GameData.GetWorldHighscore(WorldName.Tropics),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revision 9 adds the Tropics highscore at 66–69 and moves the blocks to start at
                // 70.
                case 9:
                {
                    byte followersOffset = byteArray[70];
                    byte spellsOffset = byteArray[70 + followersOffset + 1];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = BitConverter.ToBoolean(byteArray, HasSomethingPurchasedOffset),
                        NextDailyCrownsOfferTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextDailyCrownsOfferTimeOffset)),
                        TropicsHighscore = BitConverter.ToInt32(byteArray, TropicsHighscoreOffset),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        SavedFollowers =
                            ConvertBooleanArrayToDataList(byteArray,
                                70 + 1, GameData.Followers.FollowerTypes)
                                .ToList(),
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(byteArray,
                                70 + 1 + followersOffset + 1, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray,
                                70 + followersOffset + 1 + 1 + spellsOffset,
                                SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList(),
                        EnergyAmount = GameSettings.MaxEnergyCount
                    };
                }
                // Revisions 10 and 11 share a layout, with energy at 70–73 and the blocks from 74.
                // They differ only in the highscore check made before the switch.
                case 10:
                case 11:
                {
                    byte followersOffset = byteArray[74];
                    byte spellsOffset = byteArray[74 + followersOffset + 1];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = BitConverter.ToBoolean(byteArray, HasSomethingPurchasedOffset),
                        NextDailyCrownsOfferTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextDailyCrownsOfferTimeOffset)),
                        TropicsHighscore = BitConverter.ToInt32(byteArray, TropicsHighscoreOffset),
                        EnergyAmount = BitConverter.ToInt32(byteArray, 70),
                        GhostvilleHighscore = GameData.GetWorldHighscore(WorldName.Ghostland),
                        SavedFollowers =
                            ConvertBooleanArrayToDataList(byteArray,
                                74 + 1, GameData.Followers.FollowerTypes)
                                .ToList(),
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(byteArray,
                                74 + 1 + followersOffset + 1, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray,
                                74 + followersOffset + 1 + 1 + spellsOffset,
                                SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList()
                    };
                }
                // Revision 12 is the layout ToByteArray writes, with the Ghostland highscore at
                // 74–77 and the blocks from ByteArraySize. Every property here is read from the
                // array; only the flag lists are mapped through the live reference lists.
                case 12:
                {
                    // Reads one byte for each length even though two were written, because the
                    // second byte was overwritten. For example, F = 3 and S = 4 give follower
                    // flags from 79, the spell length at 82, spell flags from 83 and helmets from
                    // 87.
                    byte followersOffset = byteArray[ByteArraySize];
                    byte spellsOffset = byteArray[ByteArraySize + followersOffset + 1];
                    return new GameProgress
                    {
                        Revision = revision,
                        SummerlandVolcanoHighscore = summerlandVolcanoHighscore,
                        GameSessionsAmount = BitConverter.ToInt32(byteArray, GameSessionsAmountOffset),
                        TowerLevel = BitConverter.ToInt32(byteArray, TowerLevelOffset),
                        KingChestsAmount = BitConverter.ToInt32(byteArray, KingChestsAmountOffset),
                        NextGiftTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextGiftTimeOffset)),
                        IsTowerGiftChestOpened = BitConverter.ToBoolean(byteArray, IsTowerChestOpenedOffset),
                        StarsCount = BitConverter.ToInt32(byteArray, StarsCountOffset),
                        CrownsCount = BitConverter.ToInt32(byteArray, CrownsCountOffset),
                        TowerPower = BitConverter.ToInt32(byteArray, TowerPowerOffset),
                        TutorialChestsCount = BitConverter.ToInt16(byteArray, TutorialChestsAmountOffset),
                        CommonChestsCount = BitConverter.ToInt32(byteArray, CommonChestsAmountOffset),
                        RareChestsCount = BitConverter.ToInt32(byteArray, RareChestsAmountOffset),
                        EpicChestsCount = BitConverter.ToInt32(byteArray, EpicChestsAmountOffset),
                        IsFollowersTutorialComplete = BitConverter.ToBoolean(byteArray, IsFollowerTutorialCompleteOffset),
                        IsChestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsChestTutorialCompleteOffset),
                        IsQuestsTutorialComplete = BitConverter.ToBoolean(byteArray, IsQuestTutorialCompleteOffset),
                        IsReviveUsed = BitConverter.ToBoolean(byteArray, IsReviveUsedOffset),
                        HasSomethingPurchased = BitConverter.ToBoolean(byteArray, HasSomethingPurchasedOffset),
                        NextDailyCrownsOfferTime = DateTime.FromBinary(BitConverter.ToInt64(byteArray, NextDailyCrownsOfferTimeOffset)),
                        TropicsHighscore = BitConverter.ToInt32(byteArray, TropicsHighscoreOffset),
                        EnergyAmount = BitConverter.ToInt32(byteArray, 70),
                        GhostvilleHighscore = BitConverter.ToInt32(byteArray, 74),
                        SavedFollowers =
                            ConvertBooleanArrayToDataList(byteArray,
                                ByteArraySize + 1, GameData.Followers.FollowerTypes)
                                .ToList(),
                        AvailableSpells =
                            ConvertBooleanArrayToDataList(byteArray,
                                ByteArraySize + 1 + followersOffset + 1, GameData.Tower.SpellTypes)
                                .ToList(),
                        AvailableHelmetsIds =
                            ConvertBooleanArrayToDataList(byteArray,
                                ByteArraySize + followersOffset + 1 + 1 + spellsOffset,
                                SerializableCharacters)
                                .Select(c => c.Id)
                                .ToList()
                    };
                }
                // Any other revision, including numbers above RevisionNumber, yields null, so
                // callers must handle a null result.
                default:
                    UnityEngine.Debug.LogError("Unknown revision: " + revision);
                    return null;
            }
        }
    }
}
