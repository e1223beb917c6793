namespace PRIRATIX
{
    using System;
    using System.Collections.Generic;

    public class PlayoffMenu : Menu
    {
        
    public override void Init()
    {
        base.Init();
        if (League.IsInPlayoffs)
        {
            List<Match> matches = League.Sched.AllMatches;
            int baseMatchItem = base.MenuObjects.IndexOf(base.GetItemByID(ROUND_1_START));
            for (int i = 0; i < matches.Count; i++)
            {
                DoubleLabel horizontalLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel label2 = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                if (matches[i].HomeTeamStats == null)
                {
                    horizontalLabel.CaptionLeft = "";
                    label2.CaptionLeft = "";
                    horizontalLabel.CaptionRight = "-";
                    label2.CaptionRight = "-";
                }
                else if (!matches[i].IsCompleted())
                {
                    horizontalLabel.CaptionLeft = matches[i].HomeTeam.Name.Split(new char[] { ' ' })[0];
                    label2.CaptionLeft = matches[i].VisitorTeam.Name.Split(new char[] { ' ' })[0];
                    horizontalLabel.CaptionRight = "-";
                    label2.CaptionRight = "-";
                }
                else
                {
                    horizontalLabel.CaptionLeft = matches[i].HomeTeam.Name.Split(new char[] { ' ' })[0];
                    label2.CaptionLeft = matches[i].VisitorTeam.Name.Split(new char[] { ' ' })[0];
                    horizontalLabel.CaptionRight = matches[i].HomeScore.ToString();
                    label2.CaptionRight = matches[i].VisitorScore.ToString();
                }
            }
            if (matches[matches.Count - 1].IsCompleted())
            {
                (base.MenuObjects[baseMatchItem] as DoubleLabel).CaptionLeft = matches[matches.Count - 1].Winner.Name;
            }
            else
            {
                (base.MenuObjects[baseMatchItem] as DoubleLabel).CaptionLeft = "";
            }
        }
        else
        {
            int baseMatchItem = base.MenuObjects.IndexOf(base.GetItemByID(ROUND_1_START));
            
            for (int i = 0; i < 4; i++)
            {
                DoubleLabel l2 = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel l3 = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                l2.CaptionLeft = "";
                l3.CaptionLeft = "";
                l2.CaptionRight = "-";
                l3.CaptionRight = "-";
            }
            for (int i = 0; i < 3; i++)
            {
                DoubleLabel l4 = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel l5 = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                l4.CaptionLeft = "";
                l5.CaptionLeft = "";
                l4.CaptionRight = "-";
                l5.CaptionRight = "-";
            }
            DoubleLabel l6 = base.MenuObjects[baseMatchItem] as DoubleLabel;
            l6.CaptionLeft = "";
        }
    }

    public override void Update()
    {
        base.Update();
        if (this.IsActive())
        {
            if (Menu.ControllingPad.JustPressed(Actions.MENU_BACK) || Menu.ControllingPad.JustPressed(Actions.MENU_ACCEPT))
            {
                base.SwitchToMenu(new LeagueMenu());
            }
        }

    }

    private const int ROUND_1_START = 1;
    private const int ROUND_2_START = 2;
    private const int ROUND_3_START = 3;

    }
}
