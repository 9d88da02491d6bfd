/*
 * Plain data record with an id, des text and a reward count.
 */
using System;

public class MailInfo
{
    public Int32 id;
    public string des;
    public int rewardCount;
}
