/*
 * Contract for whatever drives a ball: per-frame update, accelerator, steering and shooting input,
 * and hit notification.
 */
using System;

namespace CombatPool.Ball
{
    public interface IBallController
    {
        void Update(TimeSpan time);
        float GetAccelerator();
        float GetSteering();
        bool GetShooting();
        void ShotBy(Ball shooter);
    }
}
