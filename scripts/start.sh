#!/usr/bin/env bash
# Builds the product, starts the private MariaDB with the schema and seed, then the web site
# (nginx in front of fastcgi-mono-server4) on 127.0.0.1. scripts/stop.sh ends what this starts.
source "$(dirname "${BASH_SOURCE[0]}")/common.sh"
FASTCGI_PORT="${SELNOTEC_FASTCGI_PORT:-9081}"
install_packages
build
start_db
load_db
# The site's configuration names the private database on the configured port.
sed -i "s#connectionString=\"Data Source=[^\"]*\"#connectionString=\"$(connection_string)\"#" "$ROOT/web/web.config"
sed -i "s#<add key=\"ApplicationUrl\" value=\"[^\"]*\"#<add key=\"ApplicationUrl\" value=\"http://127.0.0.1:$WEB_PORT\"#" "$ROOT/web/web.config"

# Directory synchronization service (029), run from web/bin under mono-service.
sed -i "s#<add key=\"WebConfigPath\" value=\"[^\"]*\"#<add key=\"WebConfigPath\" value=\"$ROOT/web/web.config\"#" "$ROOT/web/bin/Selnotec.Directories.Win.Services.SynchronizationService.exe.config"
db_client "$DB_NAME" -e "UPDATE DIRECTORY SET FILE_PATH='$ROOT/db/textdirectory/TEXTDIR' WHERE DIRNAME='TEXTDIR'"
rm -f "$RUN/dirsync.lock"
MONO_IOMAP=all mono-service -d:"$ROOT/web/bin" -l:"$RUN/dirsync.lock" -m:SelnotecDirSync Selnotec.Directories.Win.Services.SynchronizationService.exe

# Engine service (030), run from web/bin under mono-service; its event log entries go to run/eventlog.
sed -i "s#<add key=\"WebConfigPath\" value=\"[^\"]*\"#<add key=\"WebConfigPath\" value=\"$ROOT/web/web.config\"#" "$ROOT/web/bin/Selnotec.Workflow.Win.Services.EngineService.exe.config"
rm -f "$RUN/engine.lock"
MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:"$RUN/eventlog" mono-service -d:"$ROOT/web/bin" -l:"$RUN/engine.lock" -m:SelnotecEngine Selnotec.Workflow.Win.Services.EngineService.exe

mkdir -p "$RUN/nginx"
cat > "$RUN/nginx/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 64; }
http {
	access_log $RUN/nginx/access.log;
	client_body_temp_path $RUN/nginx/body;
	fastcgi_temp_path $RUN/nginx/fastcgi;
	proxy_temp_path $RUN/nginx/proxy;
	uwsgi_temp_path $RUN/nginx/uwsgi;
	scgi_temp_path $RUN/nginx/scgi;
	include /etc/nginx/mime.types;
	client_max_body_size 64m;
	server {
		listen 127.0.0.1:$WEB_PORT;
		root $ROOT/web;
		index default.aspx show.aspx;
		location ~ /(bin|App_Data|App_GlobalResources)/ { deny all; }
		location ~ \.(html?|css|js|png|gif|jpe?g|svg|ico|woff2?|ttf|xml|xsl)$ { try_files \$uri =404; }
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
		}
	}
}
CONF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
	/logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx/nginx.conf"
echo "Portal:         http://127.0.0.1:$WEB_PORT/show.aspx"
echo "Login:          admin / Selnotec-admin1"
