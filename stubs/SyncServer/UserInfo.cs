// Part of the sync server stand-in (see Server.cs): the web client's account page.
// POST user/info/modify (lockScreenPassword, avatar: "1" = the picture this server serves, "" = none)
// changes the user info and raises the account's version, so that the next note/sync reply carries
// it (syncUserInfoResult). GET user/avatar?userId= serves the account's picture: a 64x64 BMP made
// of bytes below 0x80, so that it passes the text reply unchanged.
using System;
using System.Text;

namespace SyncServer
{
    public partial class Server
    {
        const int AVATAR_SIDE = 64;

        static string avatarBmp(string userId)
        {
            int nHash = Math.Abs((userId ?? string.Empty).GetHashCode());
            byte[] colorBg = { (byte)(0x20 + nHash % 0x40), (byte)(0x20 + nHash / 0x40 % 0x40), (byte)(0x20 + nHash / 0x1000 % 0x40) };
            int nRow = AVATAR_SIDE * 3;
            int nSize = 54 + nRow * AVATAR_SIDE;
            byte[] bmp = new byte[nSize];
            Action<int, int> put = (pos, val) => BitConverter.GetBytes(val).CopyTo(bmp, pos);
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            put(2, nSize);
            put(10, 54);
            put(14, 40);
            put(18, AVATAR_SIDE);
            put(22, AVATAR_SIDE);
            bmp[26] = 1;
            bmp[28] = 24;
            put(34, nRow * AVATAR_SIDE);
            int r = AVATAR_SIDE / 2;
            for (int y = 0; y < AVATAR_SIDE; y++)
            {
                for (int x = 0; x < AVATAR_SIDE; x++)
                {
                    // 浅色的头和肩
                    int dx = x - r, dyHead = y - AVATAR_SIDE * 5 / 8, dyBody = y + AVATAR_SIDE / 8;
                    bool light = dx * dx + dyHead * dyHead < r * r / 5 || dx * dx + dyBody * dyBody < r * r * 3 / 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bmp[54 + y * nRow + x * 3 + c] = light ? (byte)0x7C : colorBg[c];
                    }
                }
            }
            StringBuilder sb = new StringBuilder(nSize);
            foreach (byte v in bmp)
            {
                sb.Append((char)v);
            }
            return sb.ToString();
        }

        static void registerUserInfo()
        {
            route("user/info/modify", req =>
            {
                Account a = req.account;
                if (req.get("lockScreenPassword") != null)
                {
                    a.lockScreenPassword = req.get("lockScreenPassword");
                }
                if (req.get("avatar") != null)
                {
                    a.avatar = req.get("avatar") == "1" ? "http://127.0.0.1:" + req.server.port + "/user/avatar?userId=" + a.userId : string.Empty;
                }
                a.version++;
                a.userInfoVersion = a.version;
                return new { result = true, version = a.version.ToString() };
            });
            route("user/avatar", req => new RawReply("image/bmp", avatarBmp(req.get("userId"))), false);
        }
    }
}
