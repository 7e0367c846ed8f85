/*
 * Mirrors UI button clicks inside this object's hierarchy to other players. A local click goes to
 * the base listener and is then sent as an RPC carrying the path from this transform to the
 * button. The receiver finds the button by that path and invokes its onClick, setting networkCall
 * first so that a ButtonClicked reached by that invocation is not sent back again.
 */
using BeamNetworking;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BeamView))]
public class ButtonsView : CanvasListener
{
    protected BeamView beamView;

    protected bool networkCall;

    protected virtual void Awake()
    {
        if (beamView == null)
            beamView = GetComponent<BeamView>();
    }

    public override void ButtonClicked(Button button)
	{
        base.ButtonClicked(button);
        if (!networkCall)
        {
            string path = base.transform.GetPathTo(button.transform);
            beamView.RPC(nameof(RPC_NetworkCanvas_ButtonClicked), RpcTarget.Others, path);
        }
        // This is cleared after every click, so only the click that follows an incoming RPC is
        // kept from being re-sent.
        networkCall = false;
    }

    [BeamRPC]
	void RPC_NetworkCanvas_ButtonClicked(string path)
	{
        if (string.IsNullOrEmpty(path))
            return;

        // The relative path is resolved on the receiving side; a missing target or a target
        // without a Button drops the call.
        Transform target = transform.Find(path);
        if (target == null)
            return;

        Button button = target.GetComponent<Button>();
        if (button == null)
            return;

        networkCall = true;
        button.onClick.Invoke();
	}
}
