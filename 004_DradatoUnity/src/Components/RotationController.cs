/*
 * Maps the scene camera's distance onto a 0 to 1 scale between minDistance and maxDistance. Each
 * interactive frame it changes that value from the mouse wheel or a two-finger pinch and passes
 * the new absolute distance to sceneCameraBehaviour.zoom. The limits come from camDef, in Start or
 * whenever CameraDef is assigned. currentDistance carries the state from one frame to the next.
 */
using ZenmeTra.XML.Config;
using Dradato.Unity.Model.Common;
using UnityEngine;

namespace Dradato.Unity.Components {
    public class RotationController : AbstractAssetController {
        [SerializeField, Range(0.0f, 1.0f)]
        protected float normalizedDistance;

        /// <summary>
        /// Normalized distance captured when the second finger lands; the pinch offset is measured
        /// from this value.
        /// </summary>
        protected float startDistanceTouchNormalized;

        public override NodeCamera CameraDef {
            get {
                return camDef;
            }

            // Assigning a camera resets the zoom range: MinDistance is the near limit and Distance
            // is both the far limit and the start, so the camera starts fully zoomed out. The
            // value must not be null.
            set {
                camDef = value;
                minDistance = camDef.MinDistance;
                maxDistance = camDef.Distance;
                startDistance = camDef.Distance;
            }
        }

        protected override void Start() {
            if (XMLConfig.IsAvailable) {
                zoomSpeedMultiplier = XMLConfig.Instance.Input.ZoomSpeedMultiplier;
                touchTolerance = XMLConfig.Instance.Input.TouchTolerance;
            }

            if (camDef != null) {
                minDistance = camDef.MinDistance;
                maxDistance = camDef.Distance;
                startDistance = camDef.Distance;
            }

            currentDistance = startDistance;

            // Pinch thresholds scale with screen width: at 1024 pixels and a multiplier of 1, a
            // pinch must start at least 8 pixels apart, and 64 pixels of spread change the
            // normalized value by 1.
            minDifference = zoomSpeedMultiplier * Screen.width / 128.0f;
            maxDifference = zoomSpeedMultiplier * Screen.width / 16.0f;

            scrollSpeed = 0.5f;
        }

        protected virtual void Update() {
            if (!interactable) {
                return;
            }

            normalizedDistance = absoluteToNormalizedDistance(currentDistance);

            float result = normalizedDistance;

            // Wheel up lowers the value and moves the camera closer; with scrollSpeed 0.5 one
            // notch turns 0.5 into 0.45. Results outside 0 to 1 are clamped by
            // normalizedToAbsoluteDistance.
            if (Input.GetAxis("Mouse ScrollWheel") > 0) {
                result = normalizedDistance - scrollSpeed * .1f;
            } else if (Input.GetAxis("Mouse ScrollWheel") < 0) {
                result = normalizedDistance + scrollSpeed * .1f;
            }

            // Clearing distanceFirstTouch disables the pinch until a new second touch begins far
            // enough apart.
            if (Input.touchCount < 2) {
                distanceFirstTouch = 0;
            } else if (Input.touchCount == 2) {
                touch0 = Input.GetTouch(0).position;
                touch1 = Input.GetTouch(1).position;

                if (Input.GetTouch(1).phase == TouchPhase.Began) {
                    if (Vector2.Distance(touch0, touch1) >= minDifference) {
                        distanceFirstTouch = Vector2.Distance(touch0, touch1);
                        startDistanceTouchNormalized = normalizedDistance;
                    }
                }

                float currentDifference = Vector2.Distance(touch0, touch1);

                // Fingers closer than touchTolerance end the frame with no zoom, even if the wheel
                // moved.
                if (currentDifference < touchTolerance) {
                    return;
                }

                if (distanceFirstTouch >= minDifference) {
                    // Spreading the fingers zooms in: start 0.5, first spread 200, current spread
                    // 232 and maxDifference 64 give 0.5 - 32/64 = 0.
                    result = startDistanceTouchNormalized - (currentDifference - distanceFirstTouch) / maxDifference;
                }
            }

            if (result != normalizedDistance) {
                currentDistance = normalizedToAbsoluteDistance(result);

                sceneCameraBehaviour.zoom(currentDistance);
            }
        }

        /// <summary>
        /// Equal limits would divide by zero, so they map to 0. With limits 2 and 10, a distance of
        /// 6 gives (6-2)/8 = 0.5.
        /// </summary>
        protected float absoluteToNormalizedDistance(float dist) {
            if (minDistance == maxDistance) {
                return 0.0f;
            }

            float result = (dist - minDistance) / (maxDistance - minDistance);

            if (result > 1.0f) {
                return 1.0f;
            }

            if (result < 0.0f) {
                return 0.0f;
            }

            return result;
        }

        protected float normalizedToAbsoluteDistance(float norm) {
            if (minDistance == maxDistance) {
                return minDistance;
            }

            float result = minDistance + (maxDistance - minDistance) * norm;

            if (result > maxDistance) {
                return maxDistance;
            }

            if (result < minDistance) {
                return minDistance;
            }

            return result;
        }

        /// <summary>
        /// Restores the starting distance without moving the camera; camDef must be set.
        /// </summary>
        public void resetRotation() {
            startDistance = camDef.Distance;
            currentDistance = startDistance;
        }

        public void resetCamera() {
            resetRotation();

            sceneCameraBehaviour.zoom(currentDistance);
        }
    }
}
