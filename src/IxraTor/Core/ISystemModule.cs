/*
 * Declares a module lifecycle of initialization, per-frame and fixed-step updates taking a delta
 * time, and disposal.
 */
using UnityEngine;

namespace IxraTor.Core
{
    public interface ISystemModule
    {
        void Initialize();

        void Update(float deltaTime);

        void FixedUpdate(float deltaTime);

        void Dispose();
    }
}
