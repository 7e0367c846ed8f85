/*
 * Builds a root with two child transformables and checks that touching a child selects the root.
 * It then drags one row onto another in the root's hierarchy menu, using raw pointer events, so
 * that the dragged child is reparented under the other. Both the transform tree and the rebuilt
 * menu lists must follow the change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Transformables
{
    public class NestingTests : TransformTest
    {
        [Fact]
        public void TouchingAChildSelectsTheRootTheMenuListsTheTreeAndDroppingARowOnAnotherReparents()
        {
            var a = Spawn(Hand.position);
            var b = Spawn(Hand.position + new Vector3(0, 0, 0.5f));
            var c = Spawn(Hand.position + new Vector3(0, 0, 1));
            b.transform.parent = a.transform;
            c.transform.parent = a.transform;
            Assert.Equal(new[] { b, c }, a.children);
            // The children's interactables are off, so only the root can be touched or selected.
            Assert.False(b.interactableObject.enabled || c.interactableObject.enabled);

            // The walk puts the hand at b rather than a, yet the tap must still select a.
            Walk(new Vector3(0, 0, 0.5f));
            Tap(KeyCode.Mouse0);
            Assert.True(a.IsSelected());
            Assert.False(b.IsSelected());

            OpenMenu(a);
            var rows = Object.FindObjectsOfType<ListItem_TransformableHierarchy>().ToDictionary(r => r.transformableObject);
            Assert.Equal(new object[] { b, c }, rows[a].GetComponent<ListManager_TransformableHierarchy>().listItemsDict.Keys);
            // The drag is begin drag on c's name, pointer enter on b's name, then end drag; this
            // sequence alone must reparent c under b.
            var pointer = new PointerEventData(EventSystem.current) { pointerDrag = rows[c].nameText.gameObject };
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(rows[b].nameText.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);

            Assert.Same(b.transform, c.transform.parent);
            Assert.Equal(new[] { b }, a.children);
            Assert.Equal(new[] { c }, b.children);
            // The menu is opened again so its rows are rebuilt from the new tree before the lists
            // are compared.
            OpenMenu(a);
            rows = Object.FindObjectsOfType<ListItem_TransformableHierarchy>().ToDictionary(r => r.transformableObject);
            Assert.Equal(new object[] { b }, rows[a].GetComponent<ListManager_TransformableHierarchy>().listItemsDict.Keys);
            Assert.Equal(new object[] { c }, rows[b].GetComponent<ListManager_TransformableHierarchy>().listItemsDict.Keys);
        }
    }
}
