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

    // Answers by asking again on the dialog that called it back
    public class Asker : MonoBehaviour
    {
        public void Answer(GameObject dialog)
        {
            dialog.GetComponent<FOkPanel>().TurnOnOk("Sure?", "Really leave?", null, string.Empty);
        }
    }

    static Recipient NewRecipient(string name)
    {
        return new GameObject(name).AddComponent<Recipient>();
    }

    /// <summary>A message dialog with its dialog panel, on a fresh engine</summary>
    static FOkPanel NewDialog()
    {
        Engine.Reset();
        FOkPanel dialog = new GameObject("OkPanel").AddComponent<FOkPanel>();
        dialog.Dialog = new GameObject("Dialog").AddComponent<FPanel>();
        dialog.Dialog.transform.parent = dialog.transform;
        return dialog;
    }

    [Fact]
    public void YesNoDialogCallsTheYesRecipientOnceAndNotTheNoOne()
    {
        FOkPanel dialog = NewDialog();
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

    [Fact]
    public void AnAnswerThatAsksAgainOnTheSameDialogLeavesItOpenAndWaiting()
    {
        FOkPanel dialog = NewDialog();
        Asker asker = new GameObject("Asker").AddComponent<Asker>();
        Recipient no = NewRecipient("No");

        dialog.TurnOnYesNo("Leaving?", "Do you really want to Exit?", asker.gameObject, "Answer", no.gameObject, "Answer");
        dialog.gameObject.SendMessage("ButtonYes");
        Engine.Run(1f);
        Assert.True(dialog.Open);

        dialog.gameObject.SendMessage("ButtonOk");
        Engine.Run(1f);
        Assert.False(dialog.Open);
    }

    [Fact]
    public void BossBarWithoutAHealthBarObjectEmptiesItsSliderWhenTheBossIsGone()
    {
        Engine.Reset();
        FBossBar bar = new GameObject("BossBar").AddComponent<FBossBar>();
        bar.BossHealth = new GameObject("BossHealth").AddComponent<UISlider>();
        bar.BossHealth.sliderValue = 1f;

        Engine.Run(0.1f);

        Assert.Equal(0f, bar.BossHealth.sliderValue);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void AThrobAfterAnEndedOneAnimatesAgain()
    {
        Engine.Reset();
        FThrob throb = new GameObject("CoinSprite").AddComponent<FThrob>();
        Engine.Step();
        throb.ThrobPingPong(new Vector3(2f, 2f, 2f), 0.5f, 1);
        Engine.Run(1f);
        Assert.Equal(1f, throb.transform.localScale.x, 3);

        throb.ThrobPingPong(new Vector3(2f, 2f, 2f), 0.5f, 1);
        Engine.Run(0.2f);

        Assert.True(throb.transform.localScale.x > 1.5f);
    }

    [Fact]
    public void ACounterGivenAFarGoalMidwayReachesItInTheTimeAsked()
    {
        Engine.Reset();
        FPinballText counter = new GameObject("CoinLabel").AddComponent<FPinballText>();
        Engine.Step();
        counter.SetNumber(10, 1f);
        Engine.Run(0.5f);

        counter.AddNumber(990, 1f);
        Engine.Run(1.1f);

        Assert.Equal(1000, counter.Number);
        Assert.True(counter.Done);
    }
}
