using UnityEngine;
using Xunit;

public class PanelTests
{
    // Counts the callbacks it is sent
    public class Recipient : MonoBehaviour
    {
        public int Calls;

        public void Answer()
        {
            Calls++;
        }
    }

    static Recipient NewRecipient(string name)
    {
        return new GameObject(name).AddComponent<Recipient>();
    }

    [Fact]
    public void YesNoDialogCallsTheYesRecipientOnceAndNotTheNoOne()
    {
        Engine.Reset();
        FOkPanel dialog = new GameObject("OkPanel").AddComponent<FOkPanel>();
        dialog.Dialog = new GameObject("Dialog").AddComponent<FPanel>();
        dialog.Dialog.transform.parent = dialog.transform;
        Recipient yes = NewRecipient("Yes");
        Recipient no = NewRecipient("No");

        dialog.TurnOnYesNo("Leaving?", "Do you really want to Exit?", yes.gameObject, "Answer", no.gameObject, "Answer");
        dialog.gameObject.SendMessage("ButtonYes");
        dialog.gameObject.SendMessage("ButtonYes");
        dialog.gameObject.SendMessage("ButtonNo");
        Engine.Run(1f);

        Assert.Equal(1, yes.Calls);
        Assert.Equal(0, no.Calls);
        Assert.False(dialog.Open);
    }

    [Fact]
    public void PanelTurnedOffWithCallbackSendsItOnceAfterwardsAndIsOff()
    {
        Engine.Reset();
        FPanel panel = new GameObject("Panel").AddComponent<FPanel>();
        Recipient target = NewRecipient("Target");

        panel.TurnOff("Answer", target.gameObject);
        Assert.Equal(0, target.Calls);
        Engine.Run(1f);

        Assert.Equal(1, target.Calls);
        Assert.True(panel.Off);
    }

    [Fact]
    public void PanelCallsBackOnlyOnceItsClipHasEnded()
    {
        Engine.Reset();
        FPanel panel = new GameObject("Panel").AddComponent<FPanel>();
        panel.gameObject.AddComponent<Animation>();
        Recipient target = NewRecipient("Target");

        panel.TurnOn("PanelIn", "Answer", target.gameObject);
        Engine.Run(0.25f);
        Assert.Equal(0, target.Calls);
        Engine.Run(0.5f);

        Assert.Equal(1, target.Calls);
        Assert.True(panel.On);
    }
}
