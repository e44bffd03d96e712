#!/usr/bin/env bash
# The local IMAP server for the IMAP, Gmail and Yahoo uploads: Debian's dovecot on 127.0.0.1:993
# with TLS (certificate from ca.sh), imap.gmail.com and imap.mail.yahoo.com mapped to 127.0.0.1,
# and test users: tester@localhost, tester@gmail.com and tester@yahoo.com, password "secret".
# It restarts only the dovecot it started before.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
command -v dovecot >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq dovecot-imapd >/dev/null
state=$("$here/ca.sh" imap imap.gmail.com imap.mail.yahoo.com)
for name in imap.gmail.com imap.mail.yahoo.com; do
	grep -q "127.0.0.1 $name" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
id vmail >/dev/null 2>&1 || useradd -r -M -d /nonexistent -s /usr/sbin/nologin vmail
mkdir -p "$state/dovecot/run" "$state/mail"
chown vmail:vmail "$state/mail"
printf '%s\n' "tester@localhost:{PLAIN}secret" "tester@gmail.com:{PLAIN}secret" "tester@yahoo.com:{PLAIN}secret" > "$state/dovecot/users"
cat > "$state/dovecot/dovecot.conf" <<CONF
protocols = imap
listen = 127.0.0.1
base_dir = $state/dovecot/run
log_path = $state/dovecot/dovecot.log
ssl = required
ssl_cert = <$state/ca/imap.crt
ssl_key = <$state/ca/imap.key
auth_mechanisms = plain login
passdb {
  driver = passwd-file
  args = scheme=PLAIN username_format=%u $state/dovecot/users
}
userdb {
  driver = static
  args = uid=vmail gid=vmail home=$state/mail/%d/%n
}
mail_location = maildir:~/Maildir:LAYOUT=fs
namespace inbox {
  inbox = yes
  separator = /
}
service imap-login {
  inet_listener imap {
    port = 0
  }
  inet_listener imaps {
    port = 993
    ssl = yes
  }
}
CONF
if [ -f "$state/dovecot/run/master.pid" ] && kill -0 "$(cat "$state/dovecot/run/master.pid")" 2>/dev/null; then
	pid=$(cat "$state/dovecot/run/master.pid")
	kill "$pid"
	for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
fi
dovecot -c "$state/dovecot/dovecot.conf"
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/993) 2>/dev/null && break; sleep 0.1; done
echo "dovecot on 127.0.0.1:993 ($state)"
