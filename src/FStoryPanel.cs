/*
 * Forwards story image requests to its image panel, either by image name or by looking up a
 * quest's StoryImage by ID. A missing panel, quest manager or quest makes the call do nothing.
 */
using UnityEngine;

public class FStoryPanel : FPanel {

    public FStoryImagePanel ImagePanel;

    public void LoadStoryImage(string imageName)
    {
        if(ImagePanel == null) {
            return;
        }
        ImagePanel.LoadStoryImage(imageName);
    }

    public void LoadStoryImage(int questID)
    {
        if(FApp.QuestManager == null) {
            return;
        }

        FQuest quest = FApp.QuestManager.GetQuest(questID);
        if(quest == null) {
            return;
        }
        LoadStoryImage(quest.StoryImage);
    }
}
