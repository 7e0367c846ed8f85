/*
 * Limits a VRTK avatar's lifecycle hooks and Action to the local owner. Each override runs the
 * base implementation only when the associated BeamView reports IsMine, so copies owned by other
 * players stay inert.
 */
using BeamNetworking;

public class NetworkVRTKAvatar : VRTKAvatar
{
    private BeamView beamView;

    /// <summary>
    /// Lazily finds and caches the view, searching this object and its parents first, then its
    /// children.
    /// </summary>
    public BeamView BeamView
    {
        get
        {
            if (beamView == null)
            {
                beamView = GetComponentInParent<BeamView>();
                if (beamView == null)
                {
                    beamView = GetComponentInChildren<BeamView>();
                }
            }

            return beamView;
        }
    }

    protected override void Awake()
    {
        if (BeamView.IsMine)
        {
            base.Awake();
        }
    }

    protected override void OnDestroy()
    {
        if (BeamView.IsMine)
        {
            base.OnDestroy();
        }
    }

    protected override void OnEnable()
    {
        if (BeamView.IsMine)
        {
            base.OnEnable();
        }
    }

    protected override void OnDisable()
    {
        if (BeamView.IsMine)
        {
            base.OnDisable();
        }
    }

    protected override void Action()
    {
        if (BeamView.IsMine)
        {
            base.Action();
        }
    }
}
