/*
 * Holds the current player's profile in memory and mirrors part of it into PlayerPrefs so it
 * survives restarts. The constructor creates an empty delivery record and then reads the stored
 * keys. After that, the setters for tournament, Facebook id, visit date, win count and guest flag
 * write through to storage, while id, names, plays, win amount and expiry stay in memory only.
 * UserService fills these fields from server responses and uses deliveryInfo to send the delivery
 * record.
 */
using System;
using UnityEngine;

namespace DealOrNoDeal
{
    public class PlayerInfo
    {
        private int playerId;
        public double TotalWinAmount;
        public string FirstName;
        public string UserName;
        public string LastName;
        public string Email;
        public string HomeTown;
        public int AvailablePlays;
        public DateTime NextAvailablePlayDateTime;
        private int tournamentId;
        private DateTime lastVisitDate;
        private bool isTutorialEnabled;
        public PlayerDeliveryInfo deliveryInfo = null;
        public DateTime ExpireDate;
        
        private int winCount;
        /// <summary>
        /// Kept as 1 or 0 because that is the int form written to PlayerPrefs; any other stored
        /// value reads as false.
        /// </summary>
        private int isGuestUser;

        /// <summary>
        /// PlayerPrefs keys; renaming one makes values saved under the old name unreachable.
        /// </summary>
        string tournamentKey = "tournamentId";
        string fbIdKey = "fbId";
        string dateKey = "dateKey";
        string tutorialKey = "tutorial";
        string winKey = "winCount";
        string guestKey =  "guest";

        /// <summary>
        /// -1 marks no linked Facebook account; email sign-ups set it explicitly.
        /// </summary>
        private long fbID = -1;

        public PlayerInfo()
        {
            deliveryInfo = new PlayerDeliveryInfo(); 

            // Loading here means a new instance reflects the values stored by earlier sessions
            // right away.
            loadPlayerPrefs();
        }

        public int PlayerId
        {
            set
            {
                playerId = value;
            }
            get
            {
                return playerId;
            }

        }

        public int TournamentId
        {
            set
            {
                tournamentId = value;
                PlayerPrefs.SetInt(tournamentKey, tournamentId);
            }
            get
            {
                return tournamentId;
            }
        }

        public long FbId
        {
            set
            {
                fbID = value;
                // Saved as text because PlayerPrefs has no 64-bit integer setter; loadPlayerPrefs
                // parses it back with long.Parse.
                PlayerPrefs.SetString(fbIdKey, fbID.ToString());
            }

            get
            {
                return fbID;
            }
        }

        public DateTime LastVisitDate
        {
            set
            {
                lastVisitDate = value;
                // Fixed pattern with the invariant culture so loadPlayerPrefs can parse it back
                // the same way on any device locale.
                PlayerPrefs.SetString(dateKey, lastVisitDate.ToString("MM/dd/yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
            }

            get
            {
                return lastVisitDate;
            }
        }


        public bool IsTutorialEnabled
        {
            get
            {
                return isTutorialEnabled;
            }
        }

        public int WinCount
        {
            get
            {
                // Reads storage rather than the winCount field, so counts raised directly by
                // GameFinished are seen; -1 means no win has been recorded yet.
                if (PlayerPrefs.HasKey(winKey))
                {
                    return PlayerPrefs.GetInt(winKey);
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                winCount = value;
                PlayerPrefs.SetInt(winKey, winCount);
            }
        }


        public bool IsGuestUser
        {
             get
            {
                return isGuestUser == 1;
            }
            set
            {
                isGuestUser = value ? 1 : 0;
                PlayerPrefs.SetInt(guestKey, isGuestUser);
            }
        }


        public void GameFinished(int reward)
        {
            // Only wins outside the tutorial count. For example, stored 2, reward 500, tutorial
            // already off: stored becomes 3, and a further win leaves it at 3 because of the cap.
            if (!isTutorialEnabled && reward > 0)
            {
                if (PlayerPrefs.HasKey(winKey))
                {
                    int count = PlayerPrefs.GetInt(winKey);

                    if (count < 3)
                    {
                        PlayerPrefs.SetInt(winKey, ++count);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt(winKey, 1);
                }
            }

            // Runs for every finished game, so the first game, win or loss, ends the tutorial and
            // is never counted as a win.
            DisableTutorial();
        }


        private void loadPlayerPrefs()
        {
            if (PlayerPrefs.HasKey(fbIdKey))
            {
                fbID = long.Parse(PlayerPrefs.GetString(fbIdKey));
            }
            else
            {
                fbID = -1;
            }

            if (PlayerPrefs.HasKey(tournamentKey))
            {
                tournamentId = PlayerPrefs.GetInt(tournamentKey);
            }
            else
            {
                // Uses the setter, so -1 is also written to storage, whereas the missing fbId
                // above is only set in memory.
                TournamentId = -1;
            }

            if (PlayerPrefs.HasKey(dateKey))
            {
                lastVisitDate = DateTime.Parse(PlayerPrefs.GetString(dateKey), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                lastVisitDate = DateTime.MinValue;
            }

            if (!PlayerPrefs.HasKey(guestKey))
            {
                // First run: the setter saves the guest flag as 1.
                IsGuestUser = true;
            }
            else
            {
                isGuestUser = PlayerPrefs.GetInt(guestKey);
            }

            // The tutorial key's presence, not its value, marks the tutorial as done.
            isTutorialEnabled = !PlayerPrefs.HasKey(tutorialKey);
        }

        public void DeleateAllPlayerInfo()
        {
            // DeleteAll removes every PlayerPrefs key of the app, including the auth token that
            // UserService stores.
            PlayerPrefs.DeleteAll();
            playerId = -1;
            TotalWinAmount = 0;
            UserName = string.Empty;
            AvailablePlays = 0;
            tournamentId = 0;
            fbID = 0;
            isTutorialEnabled = true;
        }
        public bool IsDeliveryInfoAvailable()
        {
            // Country and the state fields are not checked, so address, city, zip and both names
            // are enough to count as complete.
            return !string.IsNullOrEmpty(deliveryInfo.shippingAddress)
                && !string.IsNullOrEmpty(deliveryInfo.city) 
                && !string.IsNullOrEmpty(deliveryInfo.zip) && !string.IsNullOrEmpty(deliveryInfo.firstName) && !string.IsNullOrEmpty(deliveryInfo.lastName);
        }

        public void DisableTutorial()
        {
            // Writes the key only once; later calls change nothing.
            if (!PlayerPrefs.HasKey(tutorialKey))
            {
                PlayerPrefs.SetInt(tutorialKey, 1);
                isTutorialEnabled = false;
            }
        }
    }

    public class PlayerDeliveryInfo
    {
        /// <summary>
        /// Null until the server returns one; SubmitPlayerDeliveryInfo sends PUT when it has a
        /// value and POST otherwise.
        /// </summary>
        public long? id;
        public string country;
        public string shippingAddress;
        public string city;
        public string state;
        public string zip;
        public string usStates;
        public string caProvinces;
        public string firstName;
        public string lastName;
    }

}
