#!/bin/bash
# Installs (Debian packages) and starts on 127.0.0.1 the real servers that runs and tests use:
#   SFTP  OpenSSH           port 22    user cyronor / password cyronor, files under /home/cyronor
#   FTP   pyftpdlib         port 21    user cyronor / password cyronor, root /home/cyronor/ftp
#   SMTP  aiosmtpd          port 2525  no login; every mail lands in the Maildir /home/cyronor/Maildir
#   IMAP  Dovecot           port 993 (TLS) and 143 (STARTTLS), certificate for localhost added to the system's trust store
#                           user cyronor / password cyronor, mailbox = that Maildir
# Safe to run again: servers already listening are left alone.
set -e
export DEBIAN_FRONTEND=noninteractive
need=""
for p in openssh-server python3-pyftpdlib python3-aiosmtpd dovecot-imapd openssl ca-certificates xdg-utils iproute2; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update -qq
    apt-get install -y -qq $need >/dev/null
fi

USER_NAME=cyronor
USER_PASSWORD=cyronor
id -u $USER_NAME >/dev/null 2>&1 || useradd -m -s /bin/bash $USER_NAME
echo "$USER_NAME:$USER_PASSWORD" | chpasswd
HOME_DIR=/home/$USER_NAME
mkdir -p $HOME_DIR/ftp $HOME_DIR/Maildir/{cur,new,tmp}
chown -R $USER_NAME:$USER_NAME $HOME_DIR

listening() { ss -ltn 2>/dev/null | grep -q "127.0.0.1:$1 " || ss -ltn 2>/dev/null | grep -q "0.0.0.0:$1 "; }
STATE=/var/tmp/cyronor-servers
mkdir -p $STATE

# SFTP
if ! listening 22; then
    ssh-keygen -A >/dev/null
    mkdir -p /run/sshd
    /usr/sbin/sshd -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes -o KbdInteractiveAuthentication=yes -o UsePAM=yes
fi

# FTP
if ! listening 21; then
    nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -u $USER_NAME -P $USER_PASSWORD -d $HOME_DIR/ftp -w >$STATE/ftp.log 2>&1 &
fi

# SMTP, delivering into the Maildir (owned by the mail user so that Dovecot serves it)
if ! listening 2525; then
    nohup runuser -u $USER_NAME -- /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox $HOME_DIR/Maildir >$STATE/smtp.log 2>&1 &
fi

# IMAP over TLS with a self-signed certificate for localhost, trusted by the system
if ! listening 993 || ! listening 143; then
    [ -f $STATE/dovecot.conf ] && doveadm -c $STATE/dovecot.conf stop >/dev/null 2>&1 || true
    if [ ! -f $STATE/imap.crt ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
            -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout $STATE/imap.key -out $STATE/imap.crt 2>/dev/null
        cp $STATE/imap.crt /usr/local/share/ca-certificates/cyronor-imap.crt
        update-ca-certificates >/dev/null 2>&1
    fi
    echo "$USER_NAME:{PLAIN}$USER_PASSWORD:$(id -u $USER_NAME):$(id -g $USER_NAME)::$HOME_DIR" > $STATE/imap.passwd
    cat > $STATE/dovecot.conf <<CONF
protocols = imap
listen = 127.0.0.1
base_dir = $STATE/dovecot-run
state_dir = $STATE/dovecot-state
log_path = $STATE/imap.log
ssl = required
ssl_cert = <$STATE/imap.crt
ssl_key = <$STATE/imap.key
mail_location = maildir:~/Maildir
auth_mechanisms = plain login
disable_plaintext_auth = no
passdb {
  driver = passwd-file
  args = $STATE/imap.passwd
}
userdb {
  driver = passwd-file
  args = $STATE/imap.passwd
}
service imap-login {
  inet_listener imap {
    port = 143
  }
  inet_listener imaps {
    port = 993
    ssl = yes
  }
}
CONF
    mkdir -p $STATE/dovecot-run $STATE/dovecot-state
    dovecot -c $STATE/dovecot.conf
fi

for port in 22 21 2525 993 143; do
    for i in $(seq 1 50); do listening $port && break; sleep 0.1; done
    listening $port || { echo "server on port $port did not start" >&2; exit 1; }
done
echo "servers: SFTP 22, FTP 21, SMTP 2525, IMAP 993/143 on 127.0.0.1 (user cyronor)"
