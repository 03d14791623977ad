/*
 * Builds every clip configuration once, when the class is first used. Each clip is loaded from
 * Resources under its field's own name through nameof, so renaming a field changes the asset it
 * asks for. The two builders differ only in the isMusic flag, which picks the mute that silences
 * the clip. A missing asset gives a null clip rather than an exception.
 */
using UnityEngine;

namespace Beldaria.Audio
{
    // The game's clips, loaded from Resources/Sounds/ by name.
    public static class Sounds
    {
        public static readonly ClipConfiguration BrowseChar = Sfx(nameof(BrowseChar));
        public static readonly ClipConfiguration Countdown = Sfx(nameof(Countdown));
        public static readonly ClipConfiguration EnemyDeath = Sfx(nameof(EnemyDeath));
        public static readonly ClipConfiguration EnemyLaugh = Sfx(nameof(EnemyLaugh));
        public static readonly ClipConfiguration EnemyWeapon = Sfx(nameof(EnemyWeapon));
        public static readonly ClipConfiguration ExpandMenuClose = Sfx(nameof(ExpandMenuClose));
        public static readonly ClipConfiguration ExpandMenuOpen = Sfx(nameof(ExpandMenuOpen));
        public static readonly ClipConfiguration GiftCounted = Sfx(nameof(GiftCounted));
        public static readonly ClipConfiguration GiftEntry = Sfx(nameof(GiftEntry));
        /// <summary>
        /// Looping effect: its source keeps playing, so the pool won't hand it out until the
        /// wrapper stops it.
        /// </summary>
        public static readonly ClipConfiguration GiftIdle = Sfx(nameof(GiftIdle), true);
        public static readonly ClipConfiguration Hint = Sfx(nameof(Hint));
        public static readonly ClipConfiguration Mine = Sfx(nameof(Mine));
        public static readonly ClipConfiguration MysteryBoxOpen = Sfx(nameof(MysteryBoxOpen));
        public static readonly ClipConfiguration PassHighscore = Sfx(nameof(PassHighscore));
        public static readonly ClipConfiguration PlayerDeath = Sfx(nameof(PlayerDeath));
        public static readonly ClipConfiguration RopeDetach = Sfx(nameof(RopeDetach));
        public static readonly ClipConfiguration RopeEngage = Sfx(nameof(RopeEngage));
        public static readonly ClipConfiguration RopeInsuspension = Sfx(nameof(RopeInsuspension), true);
        public static readonly ClipConfiguration RopeSuspension = Sfx(nameof(RopeSuspension));
        public static readonly ClipConfiguration SaucerImpact = Sfx(nameof(SaucerImpact));
        public static readonly ClipConfiguration SaucerMoving = Sfx(nameof(SaucerMoving), true);

        /// <summary>
        /// The Start and End pieces play once, while MenuMusic and the three GameMusic tracks loop.
        /// </summary>
        public static readonly ClipConfiguration MenuMusicStart = Music(nameof(MenuMusicStart));
        public static readonly ClipConfiguration MenuMusic = Music(nameof(MenuMusic), true);
        public static readonly ClipConfiguration GameMusicStart = Music(nameof(GameMusicStart));
        public static readonly ClipConfiguration GameMusic1 = Music(nameof(GameMusic1), true);
        public static readonly ClipConfiguration GameMusic2 = Music(nameof(GameMusic2), true);
        public static readonly ClipConfiguration GameMusic3 = Music(nameof(GameMusic3), true);
        public static readonly ClipConfiguration GameMusicEndLong = Music(nameof(GameMusicEndLong));
        public static readonly ClipConfiguration GameMusicEndShort = Music(nameof(GameMusicEndShort));

        private static ClipConfiguration Sfx(string name, bool loop = false)
        {
            // The path is Sounds/ plus the name, e.g. Hint loads Sounds/Hint. isMusic false puts
            // the clip under the sound-effects mute.
            return new ClipConfiguration(Resources.Load<AudioClip>("Sounds/" + name), loop, false);
        }

        private static ClipConfiguration Music(string name, bool loop = false)
        {
            // Same path rule, but isMusic true makes the music mute apply.
            return new ClipConfiguration(Resources.Load<AudioClip>("Sounds/" + name), loop, true);
        }
    }
}
