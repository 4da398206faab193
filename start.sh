#!/usr/bin/env bash
# Builds the application and starts it: the challan verification server replacement on
# 127.0.0.1:8091, fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on http://127.0.0.1:8080/.
# Prints the page's address for each form (quarter 1). Ctrl+C stops all three.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run="$root/.run"
mkdir -p "$run/tmp"
export MONO_IOMAP=all

dotnet build "$root/ChallanDetails.sln" -nologo -v q >/dev/null

mono "$root/stubs/ChallanVerify/bin/ChallanVerify.exe" 8091 > "$run/verify.log" 2>&1 &
pids=$!
# The application reaches the verification server through the standard proxy setting.
http_proxy=http://127.0.0.1:8091 no_proxy=localhost,127.0.0.1 \
    fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
pids="$pids $!"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:8080;
        root $root/src;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -c "$run/nginx.conf" &
pids="$pids $!"
trap 'kill $pids 2>/dev/null' EXIT INT TERM

for form in Form24 Form26 Form27 Form27E; do
    link=$(csharp -r:"$root/src/bin/ChallanDetails.dll" -r:System.Web -e \
        "print(\"?Form=\" + System.Uri.EscapeDataString(BasePage.Encrypt_Query_String_Master(\"$form\")) + \"&Quarter=\" + System.Uri.EscapeDataString(BasePage.Encrypt_Query_String_Master(\"Quarter1\")));")
    echo "$form: http://127.0.0.1:8080/ChallanDetails.aspx$link"
done
wait
