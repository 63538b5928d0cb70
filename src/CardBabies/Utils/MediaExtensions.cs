/*
 * Extension methods find a clip in an audio or animation clip array by case-insensitive name and
 * return the first match. They return null when the array is null, empty or holds no match.
 */
using UnityEngine;
using System;
using System.Linq;

namespace CardBabies.Utils
{
    public static class MediaExtensions
    {
        public static AudioClip GetByName(this AudioClip[] clips, string name)
        {
            if (clips == null || clips.Length == 0)
            {
                return null;
            }

            // Both sides are lowercased before comparing. A null name or a null array element
            // throws here rather than returning null.
            AudioClip match = 
                clips.FirstOrDefault(o => o.name.ToLower() == name.ToLower());

            return match;
        }

        public static AnimationClip GetByName(this AnimationClip[] clips, string name)
        {
            if (clips == null || clips.Length == 0)
            {
                return null;
            }

            AnimationClip match =
                clips.FirstOrDefault(o => o.name.ToLower() == name.ToLower());

            return match;
        }
    }
}
