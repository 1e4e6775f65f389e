/*
 * Disposable listener that is asked to start or stop playback.
 */
using System;

namespace PriviTia.Droid.Controls {

    public interface IPlayerBroadcastReceiverListener : IDisposable {

        void Play();

        void Stop();

    }

}
