// Stand-in for VRTK_UIGraphicRaycaster2, the project's variant of VRTK's UI graphic raycaster (VRTK
// stand-in, see README.md): on a world-space canvas, it finds the graphics a VRTK_UIPointer's ray
// goes through, nearest first and, at the same distance, the one drawn on top first. Graphics seen
// from behind are skipped when ignoreReversedGraphics is set.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VRTK
{
    public class VRTK_UIGraphicRaycaster2 : GraphicRaycaster
    {
        /// <summary>Adds the hits of the ray with their distances.</summary>
        internal void Raycast(Ray ray, float maxLength, List<(RaycastResult result, float distance)> results)
        {
            var hits = new List<(RaycastResult result, float distance, int order)>();
            var graphics = GetComponentsInChildren<Graphic>();
            for (int order = 0; order < graphics.Length; order++)
            {
                var graphic = graphics[order];
                var rect = (RectTransform)graphic.transform;
                if (!graphic.enabled || (ignoreReversedGraphics && Vector3.Dot(ray.direction, rect.forward) <= 0f))
                {
                    continue;
                }
                if (!new Plane(rect.forward, rect.position).Raycast(ray, out float distance) || distance > maxLength)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                if (!rect.rect.Contains((Vector2)rect.InverseTransformPoint(point)))
                {
                    continue;
                }
                hits.Add((new RaycastResult { gameObject = graphic.gameObject, module = this, worldPosition = point }, distance, order));
            }
            results.AddRange(hits.OrderBy(h => Mathf.Round(h.distance * 1000f)).ThenByDescending(h => h.order).Select(h => (h.result, h.distance)));
        }
    }
}
