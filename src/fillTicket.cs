/*
 * Tracks a ticket count capped at 5 that regains one ticket per 1800 seconds, and shows it on this
 * object's children: the count text under child 0, an alternate icon beside it, and a timer or
 * FULL label on child 1. Start sets up the display from the shared controller fields and calls
 * SetFillTicketTime to credit time passed since a stored timestamp. That method seeds the
 * countdown and turns on timetick. Update then runs the countdown through CountTime, which adds a
 * ticket at zero, and the public methods top tickets up and save the count under "ticket".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class fillTicket : MonoBehaviour
{
    /// <summary>
    /// Seconds left until the next ticket; CountTime puts it back to 1800 after each refill.
    /// </summary>
    public float time;
    /// <summary>
    /// Switches the countdown in Update on or off; set by SetFillTicketTime and cleared when
    /// tickets are full.
    /// </summary>
    public bool timetick;

	IEnumerator Start ()
    {
        // Waits until the end of the first frame, so the controller values are read after this
        // frame's Start calls have run.
        yield return new WaitForEndOfFrame();

        // When controller.uticket is 1, the count text is replaced by the second icon in child 0,
        // as SetUnlimitTickets does, and no timer is started.
        if (controller.uticket == 1)
        {
            transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
        }
        else
        {
            // With no saved "ticket" key there is no stored state to refill from, so the current
            // count is shown with the FULL label.
            if(!PlayerPrefs.HasKey("ticket"))
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            {
                // Only a count below 5 needs elapsed-time credit, and SetFillTicketTime also
                // starts the countdown.
                if(controller.ticket<5)
                {
                    SetFillTicketTime();
                }
                else
                {
                    transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                    transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
                }
            }
        }
	}
	
    void Update ()
    {
        // Subtracts real frame time from the countdown and redraws it; CountTime handles the
        // refill once time reaches zero.
        if (controller.ticket < 5)
        {
            if(timetick)
            {
                time -= Time.deltaTime;
                CountTime(time);
            }
        }
	}
    public void SetFillTicketTime()
    {
        // Reads a DateTime stored in binary form as a string under "time", and measures the
        // seconds since then, rounded to the nearest whole second.
        System.DateTime dt = System.DateTime.Now;
        long x = System.Convert.ToInt64(PlayerPrefs.GetString("time"));

        System.DateTime saved = System.DateTime.FromBinary(x);
        System.TimeSpan diff = dt.Subtract(saved);
        int totaltime = (int)System.Math.Round(diff.TotalSeconds);

        // Each full 1800 seconds that has passed credits one ticket, up to five at 9000 or more,
        // and what is left of the current 1800-second slot becomes the countdown. Example: 4000
        // seconds falls in the 3600 branch, adds 2 tickets and sets time to 1800 - 400 = 1400,
        // shown as 23:20.
        if(totaltime >= 9000)
        {
            controller.ticket += 5;
            if(controller.ticket>=5)
            {
                controller.ticket = 5;
            }
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
            transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
        }
        else 
        if(totaltime<9000 && totaltime>=7200)
        {
            controller.ticket += 4;
            if (controller.ticket >= 5)
            {
                controller.ticket = 5;
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                time = 1800 - (totaltime - 7200);
                CountTime(time);
                timetick = true;
            }
        }
        else
        if (totaltime < 7200 && totaltime>=5400)
        {
            controller.ticket += 3;
            if (controller.ticket >= 5)
            {
                controller.ticket = 5;
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                time = 1800 - (totaltime - 5400);
                CountTime(time);
                timetick = true;
            }
        }
        else
        if (totaltime < 7200 && totaltime>=3600)
        {
            controller.ticket += 2;
            if (controller.ticket >= 5)
            {
                controller.ticket = 5;
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                time = 1800 - (totaltime - 3600);
                CountTime(time);
                timetick = true;
            }
        }
        else
        if (totaltime < 3600 && totaltime >= 1800)
        {
            controller.ticket ++;
            if (controller.ticket >= 5)
            {
                controller.ticket = 5;
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
                time = 1800 - (totaltime - 1800);
                CountTime(time);
                timetick = true;
            }
        }
        else
        if (totaltime < 1800)
        {
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
            time = 1800 - (totaltime);
            CountTime(time);
            timetick = true;
        }

        PlayerPrefs.SetInt("ticket", controller.ticket);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Draws time as mm:ss on child 1; for example, 95 seconds gives 01:35. At zero or below it
    /// adds and stores one ticket. At 5 it stops the timer and shows FULL, otherwise it restarts
    /// time at 1800 and redraws.
    /// </summary>
    public void CountTime(float time)
    {
        int min = Mathf.FloorToInt(time / 60);
        int sec = Mathf.FloorToInt(time % 60);

        if (sec == 60)
        {
            sec = 0;
            min--;
        }

        transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = min.ToString("00") + ":" + sec.ToString("00");

        if (time <= 0)
        {
            controller.ticket++;
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
            PlayerPrefs.SetInt("ticket", controller.ticket);
            if(controller.ticket == 5)
            {
                timetick = false;
                transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            }
            else
            if(controller.ticket<5)
            {
                this.time = 1800;
                CountTime(this.time);
            }
        }
    }

    /// <summary>
    /// Adds one ticket, capped at 5. At 5 it stops the timer and shows FULL, otherwise it restarts
    /// the 1800-second countdown from the top.
    /// </summary>
    public void AddOneTicket()
    {
        controller.ticket++;
        if(controller.ticket >= 5)
        {
            controller.ticket = 5;
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
            transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
            timetick = false;
        }
        else
        {
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
            time = 1800;
            CountTime(time);
        }
        PlayerPrefs.SetInt("ticket", controller.ticket);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adding 5 and then capping leaves the count at exactly 5 from any count of zero or more, and
    /// the countdown stops.
    /// </summary>
    public void FillFullTickets()
    {
        timetick = false;
        controller.ticket += 5;
        if (controller.ticket >= 5)
        {
            controller.ticket = 5;
        }
        transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();
        transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
        PlayerPrefs.SetInt("ticket", controller.ticket);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fills the count the same way as FillFullTickets and swaps child 0's count text for its
    /// second child, matching Start's uticket display.
    /// </summary>
    public void SetUnlimitTickets()
    {
        timetick = false;
        controller.ticket += 5;
        if (controller.ticket >= 5)
        {
            controller.ticket = 5;
        }
        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "FULL";
        PlayerPrefs.SetInt("ticket", controller.ticket);
        PlayerPrefs.Save();
    }
}
