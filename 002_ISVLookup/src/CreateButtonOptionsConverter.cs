/*
 * Maps a configuration text to a CreateButtonOptions value regardless of case, so FULL and full
 * both give Full. Null and any unrecognized text fall back to Hidden rather than throwing.
 */
using System;

namespace ISVLookup {

    public class CreateButtonOptionsConverter {
        public static CreateButtonOptions Convert(string value) {
            if (value == null) {
                return CreateButtonOptions.Hidden;
            }

            // Lowercasing before the switch is what makes the match case-insensitive.
            switch (value.ToLower()) {
                case "full":
                    return CreateButtonOptions.Full;
                case "disabled":
                    return CreateButtonOptions.Disabled;
                case "hidden":
                    return CreateButtonOptions.Hidden;
                case "dynamic":
                    return CreateButtonOptions.Dynamic;
                case "quick":
                    return CreateButtonOptions.Quick;
                default:
                    return CreateButtonOptions.Hidden;
            }
        }
    }
}
