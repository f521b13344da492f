/*
 * Wraps a keyboard Transform and its border objects. Destroy, reached directly or through either
 * Dispose overload, removes the borders, saves the keyboard's first-child position into a static
 * field shared by all instances, then destroys the keyboard object. ReadInput hands back the
 * buffered text and empties the buffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gui3D.Base;
using System.Collections;

namespace Unity3DGUIScripts.MyLibs
{
    public class MyOnScreenKeyboard : IDisposable
    {
        private readonly Transform _osk;
        private readonly MyKeyboard _myKeyboard;
        private readonly TextInput _focusedTextInput;
        private readonly IEnumerable<TextInput> _textInputGroup;
        private readonly List<Transform> _borderInstances;

        /// <summary>
        /// This is the input buffer to read input into
        /// </summary>
        private string _oskInputBuffer;
        /// <summary>
        /// Holds the initial position for the keyboard to spawn at.
        /// is a Vector3 object.
        /// </summary>
        private static Vector3 _globalOskPosition = new Vector3(0f, 0f, 0.5f);
        private Vector3 Position
        {
            get { return _osk.GetChild(0).position; }
        }

        public void Destroy()
        {
            DestroyBorders();
            // Borders are removed before this check, so they go even when there is no keyboard
            // object.
            if (_osk != null)
            {
                StorePosition();
                UnityEngine.Object.Destroy(_osk.gameObject);
                
            }
        }

        /// <summary>
        /// The static field outlives this instance, so the saved position stays available after the
        /// keyboard object is destroyed.
        /// </summary>
        private void StorePosition()
        {
            _globalOskPosition = Position;
        }

        protected virtual void Dispose(bool nativeResources)
        {
            Destroy();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void DestroyBorders()
        {
            foreach (var borderInstance in _borderInstances)
            {
                UnityEngine.Object.Destroy(borderInstance.gameObject);
            }
            // Emptying the list means a second Destroy call has no borders left to destroy again.
            _borderInstances.Clear();
        }

        public string ReadInput()
        {
            var result = _oskInputBuffer;
            // Clearing after copying means each read returns only text buffered since the previous
            // read.
            _oskInputBuffer = String.Empty;
            return result;
        }
    }
}
