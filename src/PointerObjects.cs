/*
 * The index of each object in a VRTK pointer renderer's GetPointerObjects(): the container, the
 * target (the cursor at the tip) and the tracer.
 */
public enum PointerObjects
{
    Container = 0,
    Target = 1,
    Tracer = 2
}
