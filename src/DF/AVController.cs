/*
 * Keeps one capture control and one play control per camera channel, made on first request.
 * Callers add processors to them through AddFilter, then Start starts every capture and plays
 * every player. Reset empties both maps, so the next requests make fresh controls.
 */
using System.Collections.Generic;
using Interop.LTMMLib;

namespace DF
{
    /// <summary>
    /// The video toolkit's capture and play controls of each camera.
    /// </summary>
    public class AVController
    {
        private static AVController sInstance = new AVController();
        /// <summary>
        /// Keyed by the channel object itself; ChannelBase does not override equality, so two
        /// channels with the same name get separate controls.
        /// </summary>
        private Dictionary<AVInputBlockChannel, DFAVCapture> mCaptures = new Dictionary<AVInputBlockChannel, DFAVCapture>();
        private Dictionary<AVInputBlockChannel, DFAVPlayer> mPlayers = new Dictionary<AVInputBlockChannel, DFAVPlayer>();

        public static AVController Get()
        {
            return sInstance;
        }

        public DFAVCapture GetCaptureForChannel(AVInputBlockChannel inChannel)
        {
            // The first call for a channel makes the control; later calls return that same one
            // until Reset.
            if (!mCaptures.ContainsKey(inChannel))
            {
                mCaptures[inChannel] = new DFAVCapture();
            }
            return mCaptures[inChannel];
        }

        public DFAVPlayer GetPlayerForChannel(AVInputBlockChannel inChannel)
        {
            if (!mPlayers.ContainsKey(inChannel))
            {
                mPlayers[inChannel] = new DFAVPlayer();
            }
            return mPlayers[inChannel];
        }

        /// <summary>
        /// Starts capturing and playing each camera; the filters have set up their chains by now.
        /// </summary>
        public void Start()
        {
            // All captures are started before any player plays.
            foreach (DFAVCapture capture in mCaptures.Values)
            {
                capture.Capture.StartCapture();
            }
            foreach (DFAVPlayer player in mPlayers.Values)
            {
                player.Player.Play();
            }
        }

        /// <summary>
        /// Drops the controls, so the next run builds its chains anew.
        /// </summary>
        public void Reset()
        {
            // After clearing, the next GetCaptureForChannel or GetPlayerForChannel call for a
            // channel builds a new control.
            mCaptures.Clear();
            mPlayers.Clear();
        }
    }

    /// <summary>
    /// Wraps one capture control, made together with this wrapper.
    /// </summary>
    public class DFAVCapture
    {
        private CaptureControl mCapture = new CaptureControl();

        public CaptureControl Capture
        {
            get { return mCapture; }
        }

        public int AddFilter(string inFilterName)
        {
            return mCapture.AddProcessor(inFilterName);
        }
    }

    public class DFAVPlayer
    {
        private PlayControl mPlayer = new PlayControl();

        public PlayControl Player
        {
            get { return mPlayer; }
        }

        public int AddFilter(string inFilterName)
        {
            return mPlayer.AddProcessor(inFilterName);
        }
    }
}
