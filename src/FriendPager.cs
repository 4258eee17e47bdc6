/*
 * Splits a friend list into pages of comma-joined ids; FriendsUtils joins a whole list the same
 * way in one string.
 */
using System.Text;
using System.Collections.Generic;

public class FriendPager
{
    private int currentChunk;
    private int chunkSize;
    private int numChunks;
    private List<FbUserInfo> friends;

    public FriendPager(int pageSize, List<FbUserInfo> friends)
    {
        InitPager(pageSize, friends);
    }

    private void InitPager(int pageSize, List<FbUserInfo> friendsList)
    {
        friends = friendsList;
        // -1 means before the first page, so MoveNext must be called before getChunk.
        currentChunk = -1;
        chunkSize = pageSize;
        // Ceiling division: 25 friends with pageSize 10 give 2 pages, then 20 < 25 adds one for 3.
        numChunks = friendsList.Count / pageSize;
        if (numChunks * pageSize < friendsList.Count)
            numChunks += 1;
    }

    public string getChunk()
    {
        if (currentChunk < numChunks)
        {
            int localIndex = 0;
            // Page 2 of 25 friends with size 10 starts at index 20 and takes ids 20 through 24.
            // The first id goes in without a leading comma.
            int globalIndex = currentChunk * chunkSize;
            StringBuilder reqString = new StringBuilder(4096);
            reqString.Append(friends[globalIndex].fbUserId);
            ++localIndex;
            ++globalIndex;

            for (; globalIndex < friends.Count && localIndex < chunkSize; ++globalIndex, ++localIndex)
            {
                reqString.Append(',');
                reqString.Append(friends[globalIndex].fbUserId);
            }
            return reqString.ToString();
        }
        return string.Empty;
    }

    public bool HasMore
    {
        get
        {
            return currentChunk < numChunks;
        }
    }

    public bool MoveNext()
    {
        // Stops at numChunks, so further calls stay at the end and return false.
        if (currentChunk < numChunks)
            currentChunk += 1;

        return currentChunk < numChunks;
    }
}

internal class FriendsUtils
{
    public static string GetFriendsIds(List<FbUserInfo> friends)
    {
        StringBuilder retval = new StringBuilder(8192);
        foreach (FbUserInfo friend in friends)
        {
            retval.Append(friend.fbUserId);
            retval.Append(',');
        }
        // Removes the trailing comma, so [a, b] yields "a,b". The list must be non-empty, since
        // Remove at index -1 throws.
        retval.Remove(retval.Length - 1, 1);
        return retval.ToString();
    }
}
