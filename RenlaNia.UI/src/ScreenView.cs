/*
 * Screen view that plays the manager's enter-screen clip once on load, when PlayEnterAudio is set
 * and a clip is assigned.
 */
using UnityEngine;

namespace RenlaNia.UI
{
    public class ScreenView : UIView
    {
        public override void OnLoad(object args)
        {
            base.OnLoad(args);
            if (PlayEnterAudio)
            {
                var audio = OwnerManager.DefaultAudio.enterScreenClip;
                if (audio != null)
                    RenlaNia.Common.AudioPlayer.PlaySoundOneShot(audio);
            }
        }
    }
}
